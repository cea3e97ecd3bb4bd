namespace Brivizo
{
	/// <summary>
	/// A character of a font at one size, rendered into the atlas of a SpriteFontManager. Texture
	/// holds the glyph and StrokeTexture (of the same size, or null without a stroke) its outline;
	/// their top left corner lies BearingX right of the pen and Ascent above the baseline. Once its
	/// region is taken for other glyphs the glyph is Invalidated and must be requested again.
	/// </summary>
	public class SpriteFontGlyph
	{
		internal SpriteFontGlyph(GlyphMetrics metrics, double bearingX, double ascent, double topAlpha, double bottomAlpha, SpriteFontManager.Region region, SubTexture texture, SubTexture strokeTexture)
		{
			Metrics = metrics;
			BearingX = bearingX;
			Ascent = ascent;
			TopAlpha = topAlpha;
			BottomAlpha = bottomAlpha;
			Region = region;
			Texture = texture;
			StrokeTexture = strokeTexture;
		}

		public GlyphMetrics Metrics { get; private set; }

		public double BearingX { get; private set; }

		public double Ascent { get; private set; }

		/// <summary>
		/// Where the top and the bottom of the texture lie between the font's ascent (0) and
		/// descent (1), for colours that run from the top of a line to its bottom.
		/// </summary>
		public double TopAlpha { get; private set; }

		public double BottomAlpha { get; private set; }

		public SpriteFontManager.Region Region { get; private set; }

		public SubTexture Texture { get; private set; }

		public SubTexture StrokeTexture { get; private set; }

		public bool Invalidated { get; internal set; }
	}
}
