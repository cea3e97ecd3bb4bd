/*
 * Lays out text for a font at a given size and width, inserting newlines before words that would
 * overflow a line. A single word wider than the whole line is split into pieces that fit. While
 * wrapping, it also places the start of a selection and, given a point, finds which character the
 * point falls on, returning all of this in a WrappedString. Tokens come from one regular
 * expression and are measured by glyph advances plus pair kerning, and the height grows by one
 * line height per line. WrappedString compares equal on the raw text but converts to the wrapped
 * text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Brivizo.Text;

namespace Brivizo.Text {
	public static class WordWrap {
		/// <summary>
		/// Matches a run of characters that are not space, tab, hyphen, CR or LF; or a CRLF pair;
		/// or one of those single characters. A hyphen is therefore its own token and is measured
		/// like a word, while CRLF stays one token.
		/// </summary>
		static Regex wordRegex = new Regex("[^\\n\\r\\t -]+|\\r\\n|[\\t \\-\\r\\n]", RegexFlags.Global);

		/// <summary>
		/// Walks the tokens once, tracking the width remaining on the current line, the running
		/// height, and charIndex as a position in the wrapped output. A newline token resets the
		/// line, and a space or tab takes its width with no wrap check. A word either fits, moves
		/// whole to a new line, or, if wider than maxWidth, is split by BreakWord. The point is
		/// matched to the current line when its Y lies from height - Linesize - Linegap/2 up to
		/// height + Linegap/2.
		/// </summary>
		[Obsolete("Use Brivizo.Text.Words and Brivizo.Gui.ScreenString instead")]
		public static WrappedString WrapString(string str, Brivizo.Font font, double size, double maxWidth, double scale = 1, bool kerning = true, int selStart = -1, int selEnd = -1, Brivizo.Vector2? cursorPos = null) {
			var wordPattern = wordRegex;
			var value = new StringBuilder(str.Length);
			var metrics = font.GetFontMetrics(size);
			var lineHeight = metrics.Linespace * scale;
			// Negative selection values are clamped to 0 and selEnd is never below selStart, so
			// the default -1 for both gives an empty selection at the start.
			selStart = Math.Max(0, selStart);
			selEnd = Math.Max(selStart, selEnd);
			var remaining = maxWidth;
			// Index 0 is the width of one space; index 1 is the width of four spaces, used for a
			// tab.
			var spaceWidth = new List<double>{Measure(font, " ", size, 1, true) * scale, Measure(font, new string(' ', 4), size) * scale};
			var largestWidth = (double)0;
			// height is the bottom of the current line: the first line takes Linesize, and each
			// later one adds Linespace, both scaled.
			var height = metrics.Linesize * scale;
			var charIndex = 0;
			var cursorIndex = -1;
			// A point above the first line's band maps to index 0.
			if(cursorIndex == -1 && cursorPos != null && cursorPos.Value.Y < height - metrics.Linesize - metrics.Linegap / 2) {
				cursorIndex = 0;
			}
			var selStartPos = Vector2.Zero;
			// The end position comes from a second wrap with selStart set to selEnd. That call
			// gets selEnd -1, which clamps to its selStart, so it does not recurse again. Its
			// SelStartPos already carries the descent shift from the return below; subtracting it
			// here cancels that, so both positions end up shifted once.
			var selEndPos = selEnd == selStart ? Vector2.Zero : WrapString(str, font, size, maxWidth, scale, kerning, selEnd).SelStartPos - new Vector2(0, metrics.Descent * scale);
			var linesRounded = 0;
			// Size per font unit, which is size divided by UnitsPerEm (for example 12 / 1000 =
			// 0.012); passed to GetKerningValue.
			var singleUnitInv = 1 / (double)font.UnitsPerEm * (double)size;
			foreach(Match match in wordPattern.Match(str)) {
				if(IsNewline((string)match)) {
					// A selection on a newline marks the end of the current line; for a CRLF
					// token, a selection on its LF half lands there too.
					if(charIndex == selStart || charIndex + 1 == selStart && match.Value.Length == 2) {
						selStartPos = new Vector2(maxWidth - remaining, height);
					}
					if(cursorPos != null && cursorIndex == -1 && cursorPos.Value.Y >= height - metrics.Linesize - metrics.Linegap / 2 && cursorPos.Value.Y < height + metrics.Linegap / 2) {
						cursorIndex = charIndex;
					}
					value.Append((string)match);
					remaining = maxWidth;
					height += lineHeight;
					charIndex += match.Value.Length;
				} else if(IsWhiteSpace((string)match)) {
					if(charIndex == selStart) {
						selStartPos = new Vector2(maxWidth - remaining, height);
					}
					if(cursorPos != null && cursorIndex == -1 && cursorPos.Value.Y >= height - metrics.Linesize - metrics.Linegap / 2 && cursorPos.Value.Y < height + metrics.Linegap / 2) {
						// Within the point's line, this space or tab is picked when the point lies
						// left of its midpoint.
						if(maxWidth - remaining + (match.Value == " " ? spaceWidth[0] : spaceWidth[1]) / 2 >= cursorPos.Value.X) {
							cursorIndex = charIndex;
						}
					}
					switch((string)match) {
						// The token here is a single space or tab, as the regex gives each one its
						// own match, which is why charIndex moves by one.
						case " " : remaining -= spaceWidth[0]; break;
						case "\t" : remaining -= spaceWidth[1]; break;
					}
					value.Append((string)match);
					charIndex++;
				} else {
					var mw = Measure(font, (string)match, size, scale, kerning);
					// Word fits on the current line.
					if(mw <= remaining) {
						if(selStart == charIndex) {
							selStartPos = new Vector2(maxWidth - remaining, height);
						} else if(selStart > charIndex && selStart < charIndex + match.Value.Length) {
							var beforeText = match.Value.Substring(0, selStart - charIndex);
							var width = Measure(font, beforeText, size, scale, kerning);
							selStartPos = new Vector2(maxWidth - remaining + width, height);
						}
						if(cursorPos != null && cursorIndex == -1 && cursorPos.Value.Y >= height - metrics.Linesize - metrics.Linegap / 2 && cursorPos.Value.Y < height + metrics.Linegap / 2) {
							var left = maxWidth - remaining;
							// Walks the word glyph by glyph and stops at the first glyph whose
							// midpoint is at or right of the point, so the cursor goes to the
							// nearer edge. With left 10 and a first glyph 8 wide, X 13 gives
							// charIndex and X 15 gives at least charIndex + 1.
							if(cursorPos.Value.X >= left && cursorPos.Value.X < left + mw) {
								cursorIndex = charIndex;
								for(var i = 0 ; i < match.Value.Length ; i++) {
									var ch = match.Value[i];
									var glyph = font.GetGlyphMetrics(ch, size);
									var w2 = glyph.AdvanceWidth * scale;
									if(left + w2 / 2 >= cursorPos.Value.X) {
										break;
									}
									if(kerning && (i + 1) < match.Value.Length) {
										w2 += font.GetKerningValue(ch, match.Value[i + 1], singleUnitInv) * scale;
									}
									left += w2;
									cursorIndex++;
								}
							} else if(cursorPos.Value.X < left) {
								cursorIndex = charIndex;
							}
						}
						remaining -= mw;
						value.Append((string)match);
						largestWidth = Math.Max((double)largestWidth, maxWidth - remaining);
						charIndex += match.Value.Length;
					} else if(mw <= maxWidth) {
						if(cursorPos != null && cursorIndex == -1 && cursorPos.Value.Y >= height - metrics.Linesize - metrics.Linegap / 2 && cursorPos.Value.Y < height + metrics.Linegap / 2) {
							// A point still unmatched on the line being closed maps to charIndex -
							// 1.
							cursorIndex = charIndex - 1;
						}
						height += lineHeight;
						value.Append('\n');
						// charIndex counts the inserted newline, and so does selStart when it lies
						// at or after the break, so they index into the wrapped text rather than
						// the raw string. linesRounded tracks how many breaks come before the
						// cursor, so they can be taken off again at the end.
						if(selStart >= charIndex) {
							selStart++;
						}
						charIndex++;
						if(cursorPos != null && cursorIndex == -1) {
							linesRounded++;
						}
						if(selStart == charIndex) {
							selStartPos = new Vector2(0, height);
						} else if(selStart > charIndex && selStart < charIndex + match.Value.Length) {
							var beforeText = match.Value.Substring(0, selStart - charIndex);
							var width = Measure(font, beforeText, size, scale, kerning);
							selStartPos = new Vector2(width, height);
						}
						if(cursorPos != null && cursorIndex == -1 && cursorPos.Value.Y >= height - metrics.Linesize - metrics.Linegap / 2 && cursorPos.Value.Y < height + metrics.Linegap / 2) {
							var left = (double)0;
							if(cursorPos.Value.X >= left && cursorPos.Value.X < left + mw) {
								cursorIndex = charIndex;
								for(var i = 0 ; i < match.Value.Length ; i++) {
									var ch = match.Value[i];
									var glyph = font.GetGlyphMetrics(ch, size);
									var w2 = glyph.AdvanceWidth * scale;
									if(left + w2 / 2 >= cursorPos.Value.X) {
										break;
									}
									if(kerning && (i + 1) < match.Value.Length) {
										w2 += font.GetKerningValue(ch, match.Value[i + 1], singleUnitInv) * scale;
									}
									left += w2;
									cursorIndex++;
								}
							} else if(cursorPos.Value.X < left) {
								cursorIndex = charIndex;
							}
						}
						// The word now fills the new line from its left edge.
						remaining = maxWidth - mw;
						value.Append((string)match);
						largestWidth = Math.Max((double)largestWidth, maxWidth - remaining);
						charIndex += match.Value.Length;
					} else {
						// Word wider than maxWidth: each chunk starts a fresh line, and a newline
						// is added only when the current line already has some width taken.
						foreach(var chunk in BreakWord(font, (string)match, size, maxWidth, scale, kerning)) {
							if(remaining < maxWidth) {
								if(cursorPos != null && cursorIndex == -1 && cursorPos.Value.Y >= height - metrics.Linesize - metrics.Linegap / 2 && cursorPos.Value.Y < height + metrics.Linegap / 2) {
									cursorIndex = charIndex - 1;
								}
								value.Append('\n');
								height += lineHeight;
								if(selStart >= charIndex) {
									selStart++;
								}
								charIndex++;
								if(cursorPos != null && cursorIndex == -1) {
									linesRounded++;
								}
							}
							if(selStart == charIndex) {
								selStartPos = new Vector2(0, height);
							} else if(selStart > charIndex && selStart < charIndex + match.Value.Length) {
								var beforeText = match.Value.Substring(0, selStart - charIndex);
								var width = Measure(font, beforeText, size, scale, kerning);
								selStartPos = new Vector2(width, height);
							}
							if(cursorPos != null && cursorIndex == -1 && cursorPos.Value.Y >= height - metrics.Linesize - metrics.Linegap / 2 && cursorPos.Value.Y < height + metrics.Linegap / 2) {
								var left = (double)0;
								if(cursorPos.Value.X >= left && cursorPos.Value.X < left + chunk.Width) {
									cursorIndex = charIndex;
									for(var i = 0 ; i < chunk.Chunk.Length ; i++) {
										var ch = chunk.Chunk[i];
										var glyph = font.GetGlyphMetrics(ch, size);
										var w2 = glyph.AdvanceWidth * scale;
										if(left + w2 / 2 >= cursorPos.Value.X) {
											break;
										}
										if(kerning && (i + 1) < chunk.Chunk.Length) {
											w2 += font.GetKerningValue(ch, chunk.Chunk[i + 1], singleUnitInv) * scale;
										}
										left += w2;
										cursorIndex++;
									}
								} else if(cursorPos.Value.X < left) {
									cursorIndex = charIndex;
								}
							}
							remaining = maxWidth - chunk.Width;
							value.Append(chunk.Chunk);
							largestWidth = Math.Max((double)largestWidth, maxWidth - remaining);
							charIndex += chunk.Chunk.Length;
						}
					}
				}
			}
			// A selection at the very end of the wrapped text goes after the last token.
			if(selStart == value.Length) {
				selStartPos = new Vector2(maxWidth - remaining, height);
			}
			// A point given but matched nowhere, such as one right of the last token on the last
			// line, maps to the end of the raw text. Otherwise the breaks counted before the
			// cursor are taken off. With no point, cursorIndex stays -1 and linesRounded stays 0,
			// so CursorIndex is null.
			if(cursorIndex == -1 && cursorPos != null) {
				cursorIndex = str.Length;
			} else {
				cursorIndex -= linesRounded;
			}
			// Both positions move by Descent times scale on Y. SelStart counts inserted newlines,
			// while SelEnd is returned only as clamped.
			return new WrappedString(str, value.ToString(), largestWidth, height, selStart, selStartPos - new Vector2(0, -metrics.Descent * scale), selEnd, selEndPos - new Vector2(0, -metrics.Descent * scale), cursorIndex != -1 ? cursorIndex : (int?)null);
		}
		
		/// <summary>
		/// Tokens are never empty, so testing the first character is enough: CR, LF and CRLF all
		/// count as newlines.
		/// </summary>
		static bool IsNewline(string val) {
			return val[0] == '\n' || val[0] == '\r';
		}
		
		static bool IsWhiteSpace(string val) {
			return val[0] == ' ' || val[0] == '\t';
		}
		
		/// <summary>
		/// One piece of a broken word, with its width already scaled.
		/// </summary>
		class WordChunk {
			public string Chunk;
			public double Width;
		}

		/// <summary>
		/// Splits a word into pieces no wider than maxWidth. When a character would overflow the
		/// chunk, the chunk is emitted and that same character is retried (i--) as the start of a
		/// new one. A single glyph wider than maxWidth is kept as a chunk of its own.
		/// </summary>
		static IEnumerable<WordChunk> BreakWord(Font font, string text, double baseSize, double maxWidth, double scale = 1, bool kerning = true) {
			var singleUnitInv = 1 / (double)font.UnitsPerEm * (double)baseSize;
			var chunkStart = 0;
			var chunkWidth = (double)0;
			for(var i = 0 ; i < text.Length ; i++) {
				var ch = text[i];
				var metrics = font.GetGlyphMetrics(ch, baseSize);
				var w = metrics.AdvanceWidth;
				// Kerning with the next character is included even when that character ends up
				// starting the next chunk.
				if(kerning && i < text.Length - 1) {
					var adv = font.GetKerningValue(ch, text[i + 1], singleUnitInv);
					if(adv != 0) {
						w += adv;
					}
				}
				var nw = chunkWidth + w * scale;
				// i > chunkStart keeps at least one glyph in each chunk, which also stops the
				// retry from repeating forever. With maxWidth 20 and glyphs 8 wide, the third
				// glyph would give 24, so the first two go out as a chunk of width 16.
				if(nw > maxWidth && i > chunkStart) {
					yield return new WordChunk{
						Chunk = text.Substring(chunkStart, i - chunkStart),
						Width = chunkWidth
					};
					chunkStart = i;
					chunkWidth = 0;
					i--;
					continue;
				}
				chunkWidth = nw;
			}
			// The last chunk holds whatever remains; it is skipped only for empty text.
			if(chunkStart < text.Length) {
				yield return new WordChunk {
					Chunk = text.Substring(chunkStart, text.Length - chunkStart),
					Width = chunkWidth
				};
			}
		}

		/// <summary>
		/// Sums each glyph's advance plus its kerning with the following glyph, times scale; empty
		/// text measures 0. BreakWord uses the same rule, so a word's chunk widths add up to its
		/// measured width.
		/// </summary>
		static double Measure(Font font, string text, double baseSize, double scale = 1, bool kerning = true) {
			var width = (double)0;
			var singleUnitInv = 1 / (double)font.UnitsPerEm * (double)baseSize;
			for(var i = 0 ; i < text.Length ; i++) {
				var ch = text[i];
				var metrics = font.GetGlyphMetrics(ch, baseSize);
				var w = metrics.AdvanceWidth;
				if(kerning && i < text.Length - 1) {
					var adv = font.GetKerningValue(ch, text[i + 1], singleUnitInv);
					if(adv != 0) {
						w += adv;
					}
				}
				width += w * scale;
			}
			return width;
		}
	}

	/// <summary>
	/// Result of WrapString. Equality and the hash use only Raw, and a plain string compares equal
	/// when it matches Raw, yet the implicit conversion and ToString give Wrapped.
	/// </summary>
	[Obsolete("Use Brivizo.Text.Words and Brivizo.Gui.ScreenString instead")]
	public class WrappedString : IEquatable<string>, IEquatable<Brivizo.Text.WrappedString> {
		public readonly string Raw;
		public readonly string Wrapped;
		/// <summary>
		/// Widest line made of words; spaces and tabs alone never raise it.
		/// </summary>
		public readonly double Width;
		/// <summary>
		/// Bottom of the last line, measured from the top.
		/// </summary>
		public readonly double Height;
		/// <summary>
		/// Index into Wrapped, counting inserted newlines.
		/// </summary>
		public readonly int SelStart;
		public readonly Vector2 SelStartPos;
		/// <summary>
		/// Clamped like SelStart but not shifted for inserted newlines.
		/// </summary>
		public readonly int SelEnd;
		public readonly Vector2 SelEndPos;
		/// <summary>
		/// Index into Raw under the given point, or null when no point was given.
		/// </summary>
		public readonly int? CursorIndex;

		public WrappedString(string str, string wrapped, double width, double height, int selStart, Vector2 selStartPos, int selEnd, Vector2 selEndPos, int? cursorIndex) {
			Raw = str;
			Wrapped = wrapped;
			Width = width;
			Height = height;
			SelStart = selStart;
			SelStartPos = selStartPos;
			SelEnd = selEnd;
			SelEndPos = selEndPos;
			CursorIndex = cursorIndex;
		}
		
		public override bool Equals(object obj) {
			if(object.ReferenceEquals(obj, null)) {
				return false;
			}
			var s = obj as string;
			if(s != null) {
				return s == Raw;
			}
			var w = obj as WrappedString;
			if(w != null) {
				return w.Raw == Raw;
			}
			return false;
		}
		
		public bool Equals(string other) {
			if(other == null) {
				return false;
			}
			return Raw == other;
		}
		
		public bool Equals(WrappedString other) {
			if(object.ReferenceEquals(other, null)) {
				return false;
			}
			return other.Raw == Raw;
		}
		
		public override int GetHashCode() {
			return Raw.GetHashCode();
		}
		
		/// <summary>
		/// Two nulls are equal; a null and a non-null are not.
		/// </summary>
		public static bool operator==(WrappedString lhs, WrappedString rhs) {
			if(object.ReferenceEquals(lhs, null)) {
				return object.ReferenceEquals(rhs, null);
			}
			return lhs.Equals(rhs);
		}
		
		public static bool operator!=(WrappedString lhs, WrappedString rhs) {
			if(object.ReferenceEquals(lhs, null)) {
				return !object.ReferenceEquals(rhs, null);
			}
			return !lhs.Equals(rhs);
		}

		public static implicit operator string(WrappedString str) {
			return str.Wrapped;
		}
		
		public override string ToString() {
			return Wrapped;
		}

		/// <summary>
		/// Formatting a string with a culture returns the same text, so this gives Wrapped, as
		/// ToString does.
		/// </summary>
		public string ToStringInvariant() {
			return Wrapped.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
