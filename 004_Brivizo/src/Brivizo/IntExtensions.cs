namespace Brivizo
{
	/// <summary>
	/// Calc's int helpers as extension methods.
	/// </summary>
	public static class IntExtensions
	{
		/// <summary>
		/// As <see cref="Calc.Wrap(int, int)"/>: a positive max gives 0..max-1, so -1.Wrap(5) is 4.
		/// </summary>
		public static int Wrap(this int value, int max)
		{
			return Calc.Wrap(value, max);
		}

		/// <summary>
		/// As <see cref="Calc.Wrap(int, int, int)"/>: min..max-1.
		/// </summary>
		public static int Wrap(this int value, int min, int max)
		{
			return Calc.Wrap(value, min, max);
		}
	}
}
