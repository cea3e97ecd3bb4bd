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
	}
}
