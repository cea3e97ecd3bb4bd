using System.Globalization;

namespace Brivizo
{
	/// <summary>
	/// Calc's rounding and number text as extension methods.
	/// </summary>
	public static class NumberExtensions
	{
		public static int Round(this double value)
		{
			return Calc.Round(value);
		}

		public static int Ceiling(this double value)
		{
			return Calc.Ceiling(value);
		}

		public static int Floor(this double value)
		{
			return Calc.Floor(value);
		}

		/// <summary>
		/// A whole number is its own floor.
		/// </summary>
		public static int Floor(this int value)
		{
			return value;
		}

		/// <summary>
		/// The number in invariant digits; with separatePeriods its digits are grouped by three
		/// ("1,234,567").
		/// </summary>
		public static string ToString(this int value, bool separatePeriods)
		{
			return value.ToString(separatePeriods ? "N0" : "D", CultureInfo.InvariantCulture);
		}
	}
}
