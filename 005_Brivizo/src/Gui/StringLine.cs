namespace Brivizo.Gui
{
	/// <summary>
	/// One line of wrapped text: the chars from CharIndex on, Length of them, of the whole text
	/// Value, starting with Format. Top is measured from the top of the text; the line grows to the
	/// largest metrics of its words, and the next line starts at Bottom.
	/// </summary>
	public class StringLine
	{
		public StringLine(string value, double top, double ascent, double descent, double linegap, int charIndex, Formatting format)
		{
			Value = value;
			Top = top;
			Ascent = ascent;
			Descent = descent;
			Linegap = linegap;
			CharIndex = charIndex;
			Format = format;
			LineSpacing = 1;
		}

		public string Value { get; private set; }
		public double Top { get; private set; }
		public double Ascent { get; set; }
		public double Descent { get; set; }
		public double Linegap { get; set; }
		public int CharIndex { get; private set; }
		public int Length { get; set; }
		public Formatting Format { get; private set; }

		/// <summary>
		/// The width up to the end of its last word; spaces after it don't count.
		/// </summary>
		public double Width { get; set; }

		/// <summary>
		/// Multiplies the space the line takes.
		/// </summary>
		public double LineSpacing { get; set; }

		public double Bottom
		{
			get { return Top + (Ascent - Descent + Linegap) * LineSpacing; }
		}
	}
}
