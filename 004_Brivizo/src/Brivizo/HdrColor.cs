using System;

namespace Brivizo
{
	/// <summary>
	/// A colour with float channels, where 1 is full intensity and a channel may go above it.
	/// </summary>
	public struct HdrColor : IEquatable<HdrColor>
	{
		public float R, G, B, A;

		/// <summary>
		/// From a packed colour as <see cref="Color"/> stores it (R in the lowest byte, A in the highest).
		/// </summary>
		public HdrColor(int packed)
			: this(packed & 0xFF, (packed >> 8) & 0xFF, (packed >> 16) & 0xFF, (packed >> 24) & 0xFF)
		{
		}

		/// <summary>
		/// From byte channels, 0 to 255.
		/// </summary>
		public HdrColor(int r, int g, int b, int a = 255)
		{
			R = r / 255f;
			G = g / 255f;
			B = b / 255f;
			A = a / 255f;
		}

		public HdrColor(double r, double g, double b, double a = 1.0)
		{
			R = (float)r;
			G = (float)g;
			B = (float)b;
			A = (float)a;
		}

		public static readonly HdrColor White = new HdrColor(1.0, 1.0, 1.0, 1.0);
		public static readonly HdrColor Black = new HdrColor(0.0, 0.0, 0.0, 1.0);
		public static readonly HdrColor Transparent = new HdrColor(0.0, 0.0, 0.0, 0.0);

		public static HdrColor Lerp(HdrColor from, HdrColor to, double alpha)
		{
			return new HdrColor(from.R + (to.R - from.R) * alpha, from.G + (to.G - from.G) * alpha,
				from.B + (to.B - from.B) * alpha, from.A + (to.A - from.A) * alpha);
		}

		/// <summary>
		/// Scales every channel, alpha included.
		/// </summary>
		public static HdrColor Multiply(HdrColor color, double scalar)
		{
			return new HdrColor(color.R * scalar, color.G * scalar, color.B * scalar, color.A * scalar);
		}

		public static HdrColor operator *(HdrColor color, double scalar)
		{
			return Multiply(color, scalar);
		}

		public static HdrColor operator *(HdrColor left, HdrColor right)
		{
			return new HdrColor((double)left.R * right.R, (double)left.G * right.G, (double)left.B * right.B, (double)left.A * right.A);
		}

		/// <summary>
		/// Red, green and blue scaled by alpha; alpha is kept.
		/// </summary>
		public HdrColor Premultiply()
		{
			return new HdrColor((double)R * A, (double)G * A, (double)B * A, A);
		}

		/// <summary>
		/// Channels are clamped to the byte range.
		/// </summary>
		public static explicit operator Color(HdrColor c)
		{
			return new Color(Calc.Clamp((int)Math.Round(c.R * 255), 0, 255), Calc.Clamp((int)Math.Round(c.G * 255), 0, 255),
				Calc.Clamp((int)Math.Round(c.B * 255), 0, 255), Calc.Clamp((int)Math.Round(c.A * 255), 0, 255));
		}

		public static bool operator ==(HdrColor left, HdrColor right) { return left.Equals(right); }
		public static bool operator !=(HdrColor left, HdrColor right) { return !left.Equals(right); }

		public bool Equals(HdrColor other)
		{
			return R == other.R && G == other.G && B == other.B && A == other.A;
		}

		public override bool Equals(object obj)
		{
			return obj is HdrColor && Equals((HdrColor)obj);
		}

		public override int GetHashCode()
		{
			return R.GetHashCode() ^ (G.GetHashCode() * 7) ^ (B.GetHashCode() * 13) ^ (A.GetHashCode() * 31);
		}

		public override string ToString()
		{
			return string.Format("[HdrColor: R={0}, G={1}, B={2}, A={3}]", R, G, B, A);
		}
	}
}
