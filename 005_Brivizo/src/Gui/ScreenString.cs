using System;
using System.Collections.Generic;
using Brivizo.Text;

namespace Brivizo.Gui
{
	/// <summary>
	/// A text laid out in lines for drawing with an IFont: WordWrap breaks it at newlines and, when
	/// Wrapped and MaxWidth is above 0, before words that would pass MaxWidth (a word wider than
	/// a line is cut into pieces). Draw and IndexFromPosition place the lines in the MaxWidth by
	/// MaxHeight box by the alignment.
	/// </summary>
	public class ScreenString
	{
		readonly bool kerning;
		List<StringLine> lines;

		public ScreenString(string value, double size, IFont font, bool wrapped, double lineSpacing, bool kerning)
		{
			Value = value;
			Size = size;
			Font = font;
			Wrapped = wrapped;
			LineSpacing = lineSpacing;
			this.kerning = kerning;
			AllowMarkup = true;
		}

		public ScreenString(IFont font, double size, string value, bool wrapped)
			: this(value, size, font, wrapped, 1, true)
		{
		}

		public string Value { get; set; }
		public double Size { get; set; }
		public IFont Font { get; set; }
		public bool Wrapped { get; set; }
		public double LineSpacing { get; set; }
		public double MaxWidth { get; set; }
		public double MaxHeight { get; set; }
		public bool Bold { get; set; }
		public bool Italic { get; set; }
		public bool AllowMarkup { get; set; }

		/// <summary>
		/// Multiplies the colours the text is drawn with.
		/// </summary>
		public Color? Color { get; set; }

		/// <summary>
		/// The width of the widest line, as of the last WordWrap.
		/// </summary>
		public double Width { get; private set; }

		/// <summary>
		/// From the top of the first line to the descent of the last, as of the last WordWrap.
		/// </summary>
		public double Height { get; private set; }

		Formatting NewFormatting()
		{
			return new Formatting(Size, Bold, Italic, false, kerning, Color);
		}

		public void WordWrap()
		{
			var info = new WordWrappingInfo { Value = Value ?? string.Empty, Font = Font, Scale = 1, AllowMarkup = AllowMarkup, Format = NewFormatting() };
			var wrap = Wrapped && MaxWidth > 0;
			double x = 0;
			NewLine(info, 0);
			foreach (var word in Words.Split(info.Value, AllowMarkup))
			{
				if (word.Type == WordType.Newline)
				{
					NewLine(info, word.Index + word.Length);
					x = 0;
					continue;
				}

				var size = info.Measure(word);
				if (wrap && word.Type == WordType.Word && x > 0 && x + size.Width > MaxWidth)
				{
					NewLine(info, word.Index);
					x = 0;
				}
				if (wrap && word.Type == WordType.Word && size.Width > MaxWidth)
				{
					var index = word.Index;
					foreach (var chunk in info.GetChunks(word, MaxWidth))
					{
						if (chunk.Length == 0)
							continue;
						if (index > word.Index)
						{
							NewLine(info, index);
							x = 0;
						}
						index += chunk.Length;
						x = Add(info.CurrentLine, chunk.Size, x, index, true);
					}
				}
				else
				{
					x = Add(info.CurrentLine, size, x, word.Index + word.Length, word.Type == WordType.Word);
				}
				// The formatting goes on with the markup the word held.
				info.Format.CopyFrom(info.FormatCopy);
			}

			lines = info.Lines;
			Width = 0;
			foreach (var line in lines)
				Width = Math.Max(Width, line.Width);
			var last = lines[lines.Count - 1];
			Height = last.Top + last.Ascent - last.Descent;
		}

		void NewLine(WordWrappingInfo info, int charIndex)
		{
			info.CharIndex = charIndex;
			info.Newline();
			info.CurrentLine.LineSpacing = LineSpacing;
		}

		/// <summary>
		/// Puts a measured piece ending at end on the line after x; returns the x after it.
		/// </summary>
		static double Add(StringLine line, WordSize size, double x, int end, bool isWord)
		{
			line.Length = end - line.CharIndex;
			line.Ascent = Math.Max(line.Ascent, size.Ascent);
			line.Descent = Math.Min(line.Descent, size.Descent);
			line.Linegap = Math.Max(line.Linegap, size.Linegap);
			x += size.Width;
			if (isWord)
				line.Width = x;
			return x;
		}

		Vector2 Offset(StringLine line, TextAlign align)
		{
			return new Vector2((MaxWidth - line.Width) * Factor((int)align.Horizontal), (MaxHeight - Height) * Factor((int)align.Vertical));
		}

		/// <summary>
		/// 0 for left or top, a half for centre, 1 for right or bottom.
		/// </summary>
		static double Factor(int align)
		{
			return align / 2.0;
		}

		/// <summary>
		/// The formatting in effect before the char at index: the base one with the markup before it.
		/// </summary>
		public Formatting FormattingAtIndex(int index)
		{
			var formatting = NewFormatting();
			var value = Value ?? string.Empty;
			for (int i = 0; AllowMarkup && i < Math.Min(index, value.Length); i++)
			{
				var tag = value[i] == Markup.StartChar ? Markup.Read(value, i) : null;
				if (tag != null)
				{
					formatting.ApplyMarkup(tag);
					i += tag.Length - 1;
				}
			}
			return formatting;
		}

		/// <summary>
		/// The index of the char boundary nearest a position relative to the top left of the text
		/// box: on the line at that height (the first above it, the last below it).
		/// </summary>
		public int IndexFromPosition(Vector2 position, TextAlign align)
		{
			if (lines == null)
				WordWrap();
			var line = lines[lines.Count - 1];
			foreach (var l in lines)
				if (position.Y < Offset(l, align).Y + l.Bottom)
				{
					line = l;
					break;
				}

			var value = Value ?? string.Empty;
			var x = position.X - Offset(line, align).X;
			var end = line.CharIndex + line.Length;
			int index = line.CharIndex;
			double width = 0;
			var codePoints = StringHelper.CodePoints(value, line.CharIndex, end).GetEnumerator();
			while (codePoints.MoveNext())
			{
				var next = codePoints.Index + (codePoints.Current > 0xFFFF ? 2 : 1);
				var nextWidth = Font.Measure(value, line.CharIndex, next - line.CharIndex, line.Format.Clone(), 1, AllowMarkup).Width;
				if (x < (width + nextWidth) / 2)
					return index;
				index = next;
				width = nextWidth;
			}
			return end;
		}

		/// <summary>
		/// Draws the lines in the box at pos. visibleLength -1 draws to the end.
		/// </summary>
		public void Draw(PointF pos, HdrColor topColor, HdrColor bottomColor, bool stroke, HdrColor strokeTopColor, HdrColor strokeBottomColor,
			TextSelection selection, Color? selectionColor, TextAlign align, int visibleStart, int visibleLength)
		{
			if (lines == null)
				WordWrap();
			var visibleEnd = visibleLength < 0 ? -1 : visibleStart + visibleLength;
			foreach (var line in lines)
			{
				var offset = Offset(line, align);
				Font.Draw(Value ?? string.Empty, line.CharIndex, line.Length, line.Format.Clone(), 1, pos.X + offset.X, pos.Y + offset.Y + line.Top + line.Ascent,
					topColor, bottomColor, stroke, strokeTopColor, strokeBottomColor, selection, selectionColor, AllowMarkup, visibleStart, visibleEnd);
			}
		}

		public void Draw(Vector2 pos, HdrColor color, bool stroke, Color strokeColor, TextSelection selection, Color? selectionColor,
			TextAlign align, int visibleStart, int visibleLength)
		{
			Draw(new PointF(pos.X, pos.Y), color, color, stroke, strokeColor, strokeColor, selection, selectionColor, align, visibleStart, visibleLength);
		}
	}
}
