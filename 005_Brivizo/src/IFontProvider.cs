namespace Brivizo
{
	/// <summary>
	/// The platform's reader of a font file, all in font units.
	/// </summary>
	public interface IFontProvider
	{
		double UnitsPerEm { get; }

		FontMetrics Metrics { get; }

		bool HasChar(uint c);

		/// <summary>
		/// The metrics of the glyph of a character, or of the face's missing-glyph box when it has
		/// none.
		/// </summary>
		GlyphMetrics GetGlyphMetrics(uint c);

		/// <summary>
		/// The change of the advance of left when right follows it.
		/// </summary>
		double GetKerning(uint left, uint right);
	}
}
