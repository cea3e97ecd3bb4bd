/*
 * Holds the running state of a word-wrapping pass: the text and position, the font, the scale, the
 * current formatting and the lines built so far. Newline starts a line below the last one. Measure
 * and GetChunks ask the font to size a word using a scratch copy of the formatting, reset from
 * Format before each call and reused across calls.
 */
using System;
using System.Collections.Generic;
using Brivizo.Text;
using Brivizo;

namespace Brivizo.Gui {
	public class WordWrappingInfo {
		public string Value;
		public int CharIndex;
		public IFont Font;
		public double Scale;
		public bool AllowMarkup;
		
		public Formatting Format;
		public Formatting FormatCopy;

		public void Newline() {
      var prev = this.CurrentLine;
      var metrics = this.Font.GetFontMetrics(this.Format, this.Scale);
			// The new line begins at the previous line's Bottom, or at 0 for the first line, and
			// keeps its own clone of the formatting in effect.
			var line = new StringLine(this.Value, prev?.Bottom ?? 0, metrics.Ascent, metrics.Descent, metrics.Linegap, this.CharIndex, this.Format.Clone());
      this.Lines.Add(line);
      this.LineIndex += 1;
		}
		
		public WordSize Measure(Word word) {
      if (this.FormatCopy == null) {
        this.FormatCopy = this.Format.Clone();
      } else {
        this.FormatCopy.CopyFrom(this.Format);
      }
			return this.Font.Measure(word.Text, word.Index, word.Length, this.FormatCopy, this.Scale, this.AllowMarkup);
		}

    public IEnumerable<WordChunk> GetChunks(Word word, double maxWidth) {
      if (this.FormatCopy == null) {
        this.FormatCopy = this.Format.Clone();
      } else {
        this.FormatCopy.CopyFrom(this.Format);
      }
      return this.Font.GetChunks(word.Text, word.Index, word.Length, maxWidth, this.FormatCopy, this.Scale, this.AllowMarkup);
    }
    
    public List<StringLine> Lines = new List<StringLine>();
    /// <summary>
    /// -1 means no line exists yet, so CurrentLine is null until Newline first runs.
    /// </summary>
    public int LineIndex = -1;
    
    public StringLine CurrentLine {
      get {
        if (this.LineIndex <= -1) {
          return null;
        }
        return this.Lines[this.LineIndex];
      }
    }
    public StringLine LastLine {
      get {
        return this.Lines[this.LineIndex - 1];
      }
    }
	}

}
