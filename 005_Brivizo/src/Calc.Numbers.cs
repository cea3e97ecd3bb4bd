using System;
using System.Globalization;

namespace Brivizo
{
	public static partial class Calc
	{
		/// <summary>
		/// Reads a number written in the invariant culture; false for anything else.
		/// </summary>
		public static bool TryParseNumber(string value, out double result)
		{
			return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}

		/// <summary>
		/// Reads a number written in the invariant culture, or gives NaN.
		/// </summary>
		public static double ParseNumber(string value)
		{
			double result;
			return TryParseNumber(value, out result) ? result : double.NaN;
		}

		/// <summary>
		/// Drops the fraction, towards zero: 3.9 gives 3 and -3.9 gives -3.
		/// </summary>
		public static double Truncate(double value)
		{
			return Math.Truncate(value);
		}

		/// <summary>
		/// Reads hexadecimal digits of s from index, at most lengthLimit of them (8 when lengthLimit
		/// is 0 or less). With autoAdvance the digits run up to the first other character and at
		/// least one is needed; without it all lengthLimit characters must be digits. With order
		/// Little the digit pairs are bytes stored low byte first, so "3412" gives 0x1234.
		/// </summary>
		public static bool TryParseHex(string s, int index, out int value, bool autoAdvance, int lengthLimit, Endian order)
		{
			value = 0;
			if (lengthLimit <= 0 || lengthLimit > 8)
				lengthLimit = 8;
			var digits = 0;
			while (digits < lengthLimit && index + digits < s.Length)
			{
				var c = s[index + digits];
				int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
				if (digit < 0)
					break;
				value = (value << 4) | digit;
				digits++;
			}
			if (digits == 0 || (!autoAdvance && digits < lengthLimit))
			{
				value = 0;
				return false;
			}
			if (order == Endian.Little)
			{
				var swapped = 0;
				for (var i = 0; i < (digits + 1) / 2; i++)
					swapped = (swapped << 8) | ((value >> (i * 8)) & 0xFF);
				value = swapped;
			}
			return true;
		}
	}
}
