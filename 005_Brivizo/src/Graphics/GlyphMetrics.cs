namespace Brivizo.Graphics
{
	/// <summary>
	/// The measures of one glyph, in pixels (or font units), y up from the baseline: the pen moves
	/// AdvanceWidth after it; BearingX and BearingY lead from the pen to the top left of its box,
	/// which the X and Y bounds give.
	/// </summary>
	public struct GlyphMetrics
	{
		public GlyphMetrics(double bearingX, double bearingY, double advanceWidth, double xMin, double yMin, double xMax, double yMax)
		{
			BearingX = bearingX;
			BearingY = bearingY;
			AdvanceWidth = advanceWidth;
			XMin = xMin;
			YMin = yMin;
			XMax = xMax;
			YMax = yMax;
		}

		/// <summary>
		/// The metrics scaled by size.
		/// </summary>
		public GlyphMetrics(GlyphMetrics metrics, double size)
			: this(metrics.BearingX * size, metrics.BearingY * size, metrics.AdvanceWidth * size, metrics.XMin * size, metrics.YMin * size, metrics.XMax * size, metrics.YMax * size)
		{
		}

		public double BearingX { get; private set; }
		public double BearingY { get; private set; }
		public double AdvanceWidth { get; private set; }
		public double XMin { get; private set; }
		public double YMin { get; private set; }
		public double XMax { get; private set; }
		public double YMax { get; private set; }

		public static GlyphMetrics operator *(GlyphMetrics metrics, double scale)
		{
			return new GlyphMetrics(metrics, scale);
		}
	}
}
