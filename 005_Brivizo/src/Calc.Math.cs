using System;
using System.Globalization;

namespace Brivizo
{
	public static partial class Calc
	{
		/// <summary>
		/// The remainder taken towards the modulus' sign, so a positive modulus always gives
		/// 0..modulus-1: Mod(-1, 4) is 3.
		/// </summary>
		public static int Mod(int value, int modulus)
		{
			return ((value % modulus) + modulus) % modulus;
		}

		/// <summary>
		/// A sine wave moved into 0..1: 0.5 at 0, 1 at a quarter turn. The value is in radians,
		/// times the frequency.
		/// </summary>
		public static double Wave(double value, double frequency = 1.0)
		{
			return (Math.Sin(value * frequency) + 1.0) / 2.0;
		}

		/// <summary>
		/// The wave at a time in seconds, times the frequency.
		/// </summary>
		public static double Wave(TimeSpan time, double frequency = 1.0)
		{
			return Wave(time.TotalSeconds, frequency);
		}

		/// <summary>
		/// Blends the four corner values by a position in 0..1 on each axis. The corners are
		/// indexed [x, y]: [0, 0] top left, [1, 0] top right, [0, 1] bottom left, [1, 1] bottom right.
		/// </summary>
		public static double Bilinear(Vector2 position, double[,] corners)
		{
			double x = position.X, y = position.Y;
			return corners[0, 0] * (1 - x) * (1 - y) + corners[1, 0] * x * (1 - y)
				+ corners[0, 1] * (1 - x) * y + corners[1, 1] * x * y;
		}

		/// <summary>
		/// The offset that centres a size inside a container; the options say how it is rounded.
		/// </summary>
		public static double Center(double container, double size, CenterOptions options = CenterOptions.None)
		{
			var offset = (container - size) / 2.0;
			switch (options)
			{
				case CenterOptions.Floor: return Math.Floor(offset);
				case CenterOptions.Ceiling: return Math.Ceiling(offset);
				case CenterOptions.Round: return Math.Round(offset);
				case CenterOptions.Truncate: return Math.Truncate(offset);
				default: return offset;
			}
		}

		/// <summary>
		/// Reads a whole number written in the invariant culture; false for anything else.
		/// </summary>
		public static bool TryParseInt(string value, out int result)
		{
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
		}

		/// <summary>
		/// Reads a whole number written in the invariant culture; throws FormatException for
		/// anything else.
		/// </summary>
		public static int ParseInt(string value)
		{
			return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}
	}
}
