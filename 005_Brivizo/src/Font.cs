namespace Brivizo
{
	/// <summary>
	/// A TrueType or OpenType font; sizes are in pixels per em. A font made with a scale draws every
	/// size at that fraction: its UnitsPerEm is the file's divided by the scale, so everything
	/// worked out from font units scales alike.
	/// </summary>
	public class Font
	{
		public Font(IFontProvider provider, double scale = 1)
		{
			Provider = provider;
			Scale = scale;
		}

		public IFontProvider Provider { get; private set; }

		/// <summary>
		/// The pixels per em drawn for a size of 1.
		/// </summary>
		public double Scale { get; private set; }

		public double UnitsPerEm
		{
			get { return Provider.UnitsPerEm / Scale; }
		}

		public FontMetrics GetFontMetrics(double size)
		{
			return Provider.Metrics * (size / UnitsPerEm);
		}

		public GlyphMetrics GetGlyphMetrics(uint c, double size)
		{
			return Provider.GetGlyphMetrics(c) * (size / UnitsPerEm);
		}

		/// <summary>
		/// The kerning of a pair in font units times unitScalar (size / UnitsPerEm gives pixels).
		/// </summary>
		public double GetKerningValue(uint left, uint right, double unitScalar)
		{
			return Provider.GetKerning(left, right) * unitScalar;
		}

		public bool HasChar(uint c)
		{
			return Provider.HasChar(c);
		}
	}
}
