namespace Brivizo
{
	public partial struct Color
	{
		/// <summary>
		/// "Office green", #008000: the same value as <see cref="Green"/>.
		/// </summary>
		public static readonly Color OfficeGreen = new Color(4278222848u);

		/// <summary>
		/// From a packed value, read as ARGB (0xAARRGGBB) when <paramref name="argb"/> is set and
		/// as <see cref="Color(int)"/> reads it otherwise.
		/// </summary>
		public Color(int value, bool argb)
			: this(argb ? (value >> 16) & 0xFF : value & 0xFF, (value >> 8) & 0xFF,
				argb ? value & 0xFF : (value >> 16) & 0xFF, (value >> 24) & 0xFF)
		{
		}

		/// <summary>
		/// As the three-argument Lerp; with <paramref name="clamp"/> set, the amount is first
		/// limited to 0..1.
		/// </summary>
		public static Color Lerp(Color col1, Color col2, double alpha, bool clamp)
		{
			return Lerp(col1, col2, clamp ? Calc.Clamp(alpha, 0.0, 1.0) : alpha);
		}

		/// <summary>
		/// Red, green and blue in 0..1.
		/// </summary>
		public Vector3 ToVector3()
		{
			return new Vector3(R / 255.0, G / 255.0, B / 255.0);
		}

		/// <summary>
		/// Red, green, blue and alpha in 0..1.
		/// </summary>
		public Vector4 ToVector4()
		{
			return new Vector4(R / 255.0, G / 255.0, B / 255.0, A / 255.0);
		}
	}
}
