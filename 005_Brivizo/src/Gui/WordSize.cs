namespace Brivizo.Gui
{
	/// <summary>
	/// The measures of a piece of text on one line, in pixels: its width and the metrics of the
	/// line it takes (Descent negative below the baseline).
	/// </summary>
	public struct WordSize
	{
		public WordSize(double ascent, double descent, double linegap, double width)
		{
			Ascent = ascent;
			Descent = descent;
			Linegap = linegap;
			Width = width;
		}

		public double Ascent { get; private set; }
		public double Descent { get; private set; }
		public double Linegap { get; private set; }
		public double Width { get; private set; }

		/// <summary>
		/// From ascent to descent.
		/// </summary>
		public double Height
		{
			get { return Ascent - Descent; }
		}
	}
}
