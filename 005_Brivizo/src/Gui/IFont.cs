using System.Collections.Generic;

namespace Brivizo.Gui
{
	/// <summary>
	/// A font that measures and draws text with markup, for layout code such as ScreenString.
	/// Sizes and metrics are in pixels; scale multiplies what is measured or drawn.
	/// </summary>
	public interface IFont
	{
		FontMetrics GetFontMetrics(Formatting formatting, double scale);

		/// <summary>
		/// The size of the text on one line; markup met changes the formatting passed in.
		/// </summary>
		WordSize Measure(string text, int index, int length, Formatting formatting, double scale, bool allowMarkup);

		/// <summary>
		/// The text cut into pieces narrower than maxWidth.
		/// </summary>
		IEnumerable<WordChunk> GetChunks(string text, int index, int length, double maxWidth, Formatting formatting, double scale, bool allowMarkup);

		/// <summary>
		/// Draws the text with its baseline at y, coloured from top to bottom, with an outline first
		/// when stroke is set and the selection marked under it; only the characters from
		/// visibleStartIndex to before visibleEndIndex (all for -1) are drawn.
		/// </summary>
		void Draw(string text, int index, int length, Formatting formatting, double scale, double x, double y,
			HdrColor topColor, HdrColor bottomColor, bool stroke = false,
			HdrColor? strokeTopColor = null, HdrColor? strokeBottomColor = null,
			TextSelection selection = null, Color? selectionColor = null,
			bool allowMarkup = true, int visibleStartIndex = 0, int visibleEndIndex = -1);
	}
}
