namespace Brivizo
{
	/// <summary>
	/// The vertical measures of a font at one size, in pixels, y up from the baseline: Descent is
	/// negative below it. A line is Linesize tall (ascent to descent), and lines follow each other
	/// Linespace apart (Linesize plus the line gap). The X and Y bounds are the box around every
	/// glyph.
	/// </summary>
	public struct FontMetrics
	{
		public FontMetrics(double ascent, double descent, double linegap, double xMin, double yMin, double xMax, double yMax)
		{
			Ascent = ascent;
			Descent = descent;
			Linegap = linegap;
			XMin = xMin;
			YMin = yMin;
			XMax = xMax;
			YMax = yMax;
		}

		/// <summary>
		/// The metrics scaled by size, as a font whose metrics are given for size 1 has them at
		/// that size.
		/// </summary>
		public FontMetrics(FontMetrics metrics, double size)
			: this(metrics.Ascent * size, metrics.Descent * size, metrics.Linegap * size, metrics.XMin * size, metrics.YMin * size, metrics.XMax * size, metrics.YMax * size)
		{
		}

		public double Ascent { get; private set; }
		public double Descent { get; private set; }
		public double Linegap { get; private set; }
		public double XMin { get; private set; }
		public double YMin { get; private set; }
		public double XMax { get; private set; }
		public double YMax { get; private set; }

		public double Linesize
		{
			get { return Ascent - Descent; }
		}

		public double Linespace
		{
			get { return Ascent - Descent + Linegap; }
		}

		/// <summary>
		/// The height of the box around every glyph.
		/// </summary>
		public double Height
		{
			get { return YMax - YMin; }
		}

		public static FontMetrics operator *(FontMetrics metrics, double scale)
		{
			return new FontMetrics(metrics, scale);
		}
	}
}
