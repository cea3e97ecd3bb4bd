/*
 * Combines an ordered list of font collections into one font: for each character the first
 * collection that has it is used for glyphs, metrics and kerning, and the first collection is also
 * the default and the source of line metrics. GetChunks measures text code point by code point,
 * applies inline markup as it goes and splits it where it would pass a maximum width; Measure uses
 * it without a limit. Draw renders in up to three passes over the same text, selection rectangles,
 * then outlines, then fill, pulling glyphs through a cache keyed by size, code point and style,
 * and evicting atlas regions by last use when the atlas is full.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Brivizo;
using Brivizo.Text;
using Brivizo.Text.UnicodeExtensions;

namespace Brivizo.Gui
{
	[DefaultMemberReflectability(MemberReflectability.Methods)]
	public class MultiFont : IFont
	{
		private List<FontCollection> fonts;
		private FontCollection defaultFont;
		private SpriteFontManager manager;

		/// <summary>
		/// Glyph cache: font size, then code point, then a style index built in GetGlyph.
		/// </summary>
		private Dictionary<double, Dictionary<uint, Dictionary<int, SpriteFontGlyph>>> glyphs;

        public MultiFont(SpriteFontManager manager, params FontCollection[] fonts) : this(manager, fonts.AsEnumerable())
		{
		}

		public MultiFont(SpriteFontManager manager, IEnumerable<FontCollection> fonts)
		{
			this.fonts = fonts.ToList();
			this.manager = manager;
			// The first collection is the default, so at least one collection is needed; indexing
			// an empty list throws.
			this.defaultFont = this.fonts[0];
			this.glyphs = new Dictionary<double, Dictionary<uint, Dictionary<int, SpriteFontGlyph>>>();
		}

		public FontMetrics GetFontMetrics(Formatting formatting, double scale)
		{
			return this.GetFontMetrics(formatting.Size, scale, formatting.Bold, formatting.Italic);
		}

		public FontMetrics GetFontMetrics(double size, double scale, bool bold, bool italic)
		{
			// Line metrics always come from the default collection, whichever collection supplies
			// the glyphs.
			var metrics = this.defaultFont.Get(bold, italic).GetFontMetrics(size);

			if (scale != 1)
			{
				return metrics * scale;
			}

			return metrics;
		}

		public GlyphMetrics GetGlyphMetrics(char c, Formatting formatting, double scale)
		{
			return GetGlyphMetrics((uint)c, formatting.Size, scale, formatting.Bold, formatting.Italic);
		}
		public GlyphMetrics GetGlyphMetrics(uint c, Formatting formatting, double scale)
		{
			return GetGlyphMetrics(c, formatting.Size, scale, formatting.Bold, formatting.Italic);
		}
		public GlyphMetrics GetGlyphMetrics(char c, double size, double scale, bool bold, bool italic)
		{
			return GetGlyphMetrics((uint)c, size, scale, bold, italic);
		}
		public GlyphMetrics GetGlyphMetrics(uint c, double size, double scale, bool bold, bool italic)
		{
			GlyphMetrics metrics;

			// Collections are checked in order and the first one that has the character wins; if
			// none does, the default collection is asked anyway.
			for (int i = 0; i < fonts.Count; i++)
			{
				var f = fonts[i];

				var font = f.Get(bold, italic);
                if (font.HasChar(c))
                {
                    metrics = font.GetGlyphMetrics(c, size);
                    if (scale != 1)
                    {
                        return metrics * scale;
                    }
                    return metrics;
                }
			}

			{
                metrics = defaultFont.Get(bold, italic).GetGlyphMetrics(c, size);
                if (scale != 1)
                {
                    return metrics * scale;
                }
                return metrics;
            }
		}

		public double GetKerning(char left, char right, Formatting formatting, double scale)
		{
			return GetKerning((uint)left, (uint)right, formatting.Size, scale, formatting.Bold, formatting.Italic);
		}
		public double GetKerning(uint left, uint right, Formatting formatting, double scale)
		{
			return GetKerning(left, right, formatting.Size, scale, formatting.Bold, formatting.Italic);
		}
		public double GetKerning(char left, char right, double size, double scale, bool bold, bool italic)
		{
			return GetKerning((uint)left, (uint)right, size, scale, bold, italic);
		}
		public double GetKerning(uint left, uint right, double size, double scale, bool bold, bool italic)
		{
			for (int i = 0; i < fonts.Count; i++)
			{
				var f = fonts[i];

				var font = f.Get(bold, italic);
				// The font is chosen by the left character only; if no collection has it, no
				// kerning is applied.
				if (font.HasChar(left))
				{
					// Converts the font's design units to the requested size.
					var ratio = 1 / font.UnitsPerEm * size;
					var kerning = font.GetKerningValue(left, right, ratio);

					if (scale != 1)
					{
						return kerning * scale;
					}
					return kerning;
				}
			}

			return 0;
		}

		public WordSize Measure(string text, Formatting formatting, bool allowMarkup = true)
		{
			return Measure(text, 0, text.Length, formatting, 1, allowMarkup);
		}
		public WordSize Measure(string text, Formatting formatting, double scale, bool allowMarkup)
		{
			return Measure(text, 0, text.Length, formatting, scale, allowMarkup);
		}
		public WordSize Measure(string text, int index, int length, Formatting formatting, double scale, bool allowMarkup)
		{
			// A width limit of uint.MaxValue means the text is never split, so the first chunk
			// covers the whole range.
			return GetChunks(text, index, length, uint.MaxValue, formatting, scale, allowMarkup).FirstOrDefault().Size;
		}
		/// <summary>
		/// Builds metrics that cover both inputs, so a line with mixed sizes gets the tallest
		/// ascent, the extreme descent and the widest bounds.
		/// </summary>
		private FontMetrics CombineFontMetrics(FontMetrics a, FontMetrics b)
		{
			return new FontMetrics(
				Math.Max(a.Ascent, b.Ascent),
				Math.Min(a.Descent, b.Descent),
				Math.Max(a.Linegap, b.Linegap),
				Math.Min(a.XMin, b.XMin),
				Math.Min(a.YMin, b.YMin),
				Math.Max(a.XMax, b.XMax),
				Math.Max(a.YMax, b.YMax));
		}
		public IEnumerable<WordChunk> GetChunks(string text, int index, int length, double maxWidth, Formatting formatting, double scale, bool allowMarkup)
		{
			var end = index + length;
			var metrics = this.GetFontMetrics(formatting, scale);

			var width = 0d;
			var lastIndex = index;
			var chr = StringHelper.CodePoints(text, index, end).GetEnumerator();
			try
			{
				while (chr.MoveNext())
				{
					if (!chr.Current.IsNonPrintableControl())
					{
						var gm = GetGlyphMetrics(chr.Current, formatting, 1);
						var advance = gm.AdvanceWidth;
						// A next value above zero means another code point follows, so kerning is
						// only added between two characters.
						if (formatting.Kerning && chr.Next > 0)
						{
							advance += GetKerning(chr.Current, chr.Next, formatting, 1);
						}
						advance *= scale;

						// The chunk is cut before the character that would reach the limit, and
						// that character starts the next chunk. With a limit of 20 and advances of
						// 8, the first two characters give a 16-wide chunk and the third starts at
						// 8. A first character that alone reaches the limit yields an empty chunk
						// of width 0. An exact fit also splits, because the test is >=.
						if (width + advance >= maxWidth)
						{
							yield return new WordChunk(new WordSize(metrics.Ascent, metrics.Descent, metrics.Linegap, width), chr.Index - lastIndex);
							width = 0;
							lastIndex = chr.Index;
						}
						width += advance;
					}
					else if (allowMarkup)
					{
						// Code 6 marks the start of an inline markup sequence.
						if (chr.Current == 6)
						{
							var markup = Markup.Read(text, chr.Index);
							if (markup != null)
							{
								// The formatting passed in is changed here, so size and style
								// changes carry on to later characters.
								formatting.ApplyMarkup(markup);
								if (markup.IsSize || markup.ResetAll)
								{
									metrics = this.CombineFontMetrics(metrics, this.GetFontMetrics(formatting, scale));
								}
								// One less than the markup length is skipped because the loop's
								// own MoveNext steps over the last character.
								chr.Skip(markup.Length - 1);
							}
						}
					}
				}
			}
			finally
			{
				chr.Dispose();
			}

			// Emits the rest of the text; empty input yields no chunk at all.
			if (end - lastIndex > 0)
			{
				yield return new WordChunk(new WordSize(metrics.Ascent, metrics.Descent, metrics.Linegap, width), end - lastIndex);
			}
		}

		public double GetStrokeSize(double fontSize)
		{
			// Without a loaded default collection there is no outline size, so 0 is returned.
			if (this.defaultFont == null || !this.defaultFont.Loaded)
			{
				return 0;
			}

			return this.manager.GetStrokeSize(this.defaultFont.Plain, fontSize);
		}

		protected virtual void BeginBatch(SpriteFontBatch batch, double scale)
		{
			// Scaled text uses plain linear filtering; text at scale 1 uses mipmapped linear
			// filtering.
			if (scale != 1)
			{
				batch.Begin(false, BatchSortMode.None, TextureFilter.Linear, TextureWrap.Repeat, null);
			}
			else
			{
				batch.Begin(false, BatchSortMode.None, TextureFilter.LinearMipLinear, TextureWrap.Repeat, null);
			}
		}

		private Dictionary<uint, Dictionary<int, SpriteFontGlyph>> GetGlyphDictionary(double size)
		{
			if (!this.glyphs.TryGetValue(size, out var d))
			{
				d = new Dictionary<uint, Dictionary<int, SpriteFontGlyph>>();
				this.glyphs[size] = d;
			}

			return d;
		}

		private SpriteFontGlyph GetGlyph(SpriteFontBatch batch, uint chr, Formatting formatting, double scale)
		{
			var d = this.GetGlyphDictionary(formatting.Size);
			// Bold adds 1, italic 2 and underline 4, so bold italic has index 3. Underline only
			// separates cache entries; the font is picked by bold and italic alone.
			var styleIndex = (formatting.Bold ? 1 : 0) + 
						     (formatting.Italic ? 2 : 0) + 
						     (formatting.Underline ? 4 : 0);

			Dictionary<int, SpriteFontGlyph> d2 = null;
			SpriteFontGlyph glyph;
			// The glyph is fetched again when there is no entry, the stored entry is null, or its
			// atlas region has been invalidated.
			if (!d.TryGetValue(chr, out d2) || !d2.TryGetValue(styleIndex, out glyph) || glyph == null || glyph.Invalidated)
			{
				if (!d.ContainsKey(chr))
				{
					d[chr] = new Dictionary<int, SpriteFontGlyph>();
				}

				for (int i = 0; i < fonts.Count; i++)
				{
					var fontToCheck = this.fonts[i];

					var font = fontToCheck.Get(formatting.Bold, formatting.Italic);
					if (font.HasChar(chr))
					{
						glyph = Manager.RequestGlyph(font, chr, formatting.Size);
						if (glyph == null)
						{
							// No room! Free up space by throwing out the least-recently used region
							batch.End();
							Manager.InvalidateRegionLRU();
							glyph = Manager.RequestGlyph(font, chr, formatting.Size);
							this.BeginBatch(batch, scale);
						}
						d[chr][styleIndex] = glyph;
						return glyph;
					}
				}

				var defaultFont = this.defaultFont.Get(formatting.Bold, formatting.Italic);
				glyph = Manager.RequestGlyph(defaultFont, chr, formatting.Size);
				if (glyph == null)
				{
					// No room! Free up space by throwing out the least-recently used region
					batch.End();
					Manager.InvalidateRegionLRU();
					glyph = Manager.RequestGlyph(defaultFont, chr, formatting.Size);
					this.BeginBatch(batch, scale);
				}
				d[chr][styleIndex] = glyph;

				return glyph;
			}

			return glyph;
		}

		/// <summary>
		/// Draws in the colour of the formatting.
		/// </summary>
		public void Draw(string text, Formatting formatting, double x, double y)
		{
			this.Draw(text, formatting, x, y, HdrColor.White);
		}

		public void Draw(string text, Formatting formatting, double x, double y, HdrColor color, bool stroke = false, 
			HdrColor? strokeColor = null, TextSelection selection = null, Color? selectionColor = null, bool allowMarkup = true, double scale = 1)
		{
			this.Draw(text, 0, text.Length, formatting, scale, x, y,
				color, color,
				stroke, strokeColor, strokeColor,
			    selection, selectionColor,
			    allowMarkup, 
			    0, -1);
		}
        public void Draw(string text, Formatting formatting, double x, double y,
            HdrColor topColor, HdrColor bottomColor, bool stroke = false,
			HdrColor? strokeTopColor = null, HdrColor? strokeBottomColor = null, 
            TextSelection selection = null, Color? selectionColor = null,
            bool allowMarkup = true, 
            double scale = 1)
        {
			this.Draw(text, 0, text.Length, formatting, scale, x, y,
				topColor, bottomColor, 
				stroke, strokeTopColor, strokeBottomColor, 
			    selection, selectionColor, 
			    allowMarkup,
			    0, -1);
		}
		public void Draw(string text, int index, int length, Formatting formatting, double scale, double x, double y,
            HdrColor topColor, HdrColor bottomColor, bool stroke = false, 
            HdrColor? strokeTopColor = null, HdrColor? strokeBottomColor = null, 
            TextSelection selection = null, Color? selectionColor = null,
			bool allowMarkup = true,
			int visibleStartIndex = 0, int visibleEndIndex = -1)
		{
			// Flooring puts the text on whole pixels.
			x = Calc.Floor(x);
			y = Calc.Floor(y);
			// An outline without colours given is black.
			strokeTopColor = strokeTopColor ?? HdrColor.Black;
			// A missing bottom outline colour copies the top one, so one given colour gives a flat
			// outline.
			strokeBottomColor = strokeBottomColor ?? strokeTopColor;

			if (visibleEndIndex < 0)
			{
				// A negative end means everything up to the end of the drawn range is visible.
				visibleEndIndex = index + length;
			}

            var batch = this.manager.FontBatch;
			var batchBegan = false;

			// Highlighting needs a non-empty selection that overlaps the drawn range and a colour
			// to draw it in.
			var hasSelection = selection != null && selection.Length > 0 && selection.End >= index && selection.Start < (index + length) && selectionColor.HasValue;
			Formatting format = null;

			// Pass 0 draws selection rectangles, pass 1 the outline and pass 2 the glyphs; the
			// first two are skipped when there is no selection or no outline.
			for (int pass = 0; pass < 3; pass++)
			{
				if (pass == 0)
				{
					if (!hasSelection)
					{
						continue;
					}
				}
				if (pass == 1)
				{
					if (!stroke)
					{
						continue;
					}
				}

				if (pass == 0)
				{
					// selection highlight drawn without a texture, and drawn first
					batch.Begin(BatchSortMode.None, TextureFilter.Linear, TextureWrap.Repeat);
				}
				else if (!batchBegan)
				{
					batchBegan = true;

					// The untextured batch begun for the selection pass is ended before the glyph
					// batch starts.
					if (hasSelection)
					{
						batch.End();
					}

					this.BeginBatch(batch, scale);
				}

				// Each pass starts from a fresh copy of the formatting, so markup applied in one
				// pass does not carry into the next.
				format = stroke || hasSelection ? formatting.Clone() : formatting;

				var metrics = this.GetFontMetrics(format, scale);
				// metrics builds up the combined line metrics used for line breaks; metrics2
				// tracks only the current size and sets the height of selection rectangles.
				var metrics2 = this.GetFontMetrics(format, scale);

				var renderGlyph = pass != 0;
				var isStroke = pass == 1;

				HdrColor color = (format.Color ?? Color.White) * (isStroke ? strokeTopColor.Value : topColor);
				HdrColor colorBottom = (format.Color ?? Color.White) * (isStroke ? strokeBottomColor.Value : bottomColor);

				var posX = x;
				var posX2 = posX;
				var posY = y;

				var end = index + length;
				var chr = StringHelper.CodePoints(text, index, end).GetEnumerator();
				try
				{
					while (chr.MoveNext())
					{
						if (!chr.Current.IsNonPrintableControl())
						{
							switch (chr.Current)
							{
								case Escape.Linefeed:
								case Escape.CarriageReturn:

									posX2 = posX;
									posY += metrics.Linespace;

									// A CR followed by LF counts as one line break.
									if (chr.Current == Escape.CarriageReturn && chr.Next == Escape.Linefeed)
									{
										chr.MoveNext();
									}
									break;
								default:
									if (renderGlyph)
									{
										var glyph = GetGlyph(batch, chr.Current, format, scale);

										if (glyph != null)
										{
											var advance = glyph.Metrics.AdvanceWidth * scale;

											if (format.Kerning && chr.Next > 0)
											{
												var kerning = GetKerning(chr.Current, chr.Next, format, scale);
												if (kerning != 0)
												{
													// GetKerning has already applied scale, so it
													// is added as is.
													advance += kerning;
												}
											}

											HdrColor renderTop, renderBottom;
											// With a single colour no blending is needed;
											// otherwise each end is blended by the glyph's own top
											// and bottom alpha values to form the gradient.
											if (color == colorBottom)
											{
												renderTop = color;
												renderBottom = colorBottom;
											}
											else
											{
												renderTop = HdrColor.Lerp(color, colorBottom, glyph.TopAlpha);
												renderBottom = HdrColor.Lerp(color, colorBottom, glyph.BottomAlpha);
											}

											// posY is the baseline, so the glyph's top sits its
											// ascent above it.
											var bounds = new RectangleF(posX2 + (glyph.BearingX * scale), posY - (glyph.Ascent * scale), glyph.Texture.Width * scale, glyph.Texture.Height * scale);
											if (chr.Index >= visibleStartIndex && chr.Index < visibleEndIndex)
											{
												batch.DrawGlyph(glyph, bounds, renderTop, renderBottom, isStroke);
											}
											// The region's last-use time orders eviction when the
											// atlas is full; it is updated even for glyphs outside
											// the visible range.
											glyph.Region.LastUsed = Platform.Time;

											posX2 += advance;
										}
									}
									else
									{
										var metric = GetGlyphMetrics(chr.Current, format, scale);
										var advance = metric.AdvanceWidth;
										if (format.Kerning && chr.Next > 0)
										{
											var kerning = GetKerning(chr.Current, chr.Next, format, scale);
											if (kerning != 0)
											{
												advance += kerning;
											}
										}

										// The selection covers indices from Start up to but not
										// including End.
										if (chr.Index >= selection.Start && chr.Index < selection.End)
										{
											// The rectangle spans the character's advance and one
											// full line, starting at the current ascent above the
											// baseline.
											var rect = new RectangleF(posX2, posY - metrics2.Ascent, advance, metrics2.Linespace);
											if (chr.Index >= visibleStartIndex && chr.Index < visibleEndIndex)
											{
												batch.DrawRectangle(rect, selectionColor.Value);
											}
										}

										posX2 += advance;
									}
									break;
							}
						}
						else
						{
							if (allowMarkup)
							{
								if (chr.Current == 6)
								{
									var markup = Markup.Read(text, chr.Index);
									if (markup != null)
									{
										format.ApplyMarkup(markup);

										bool resetAll = markup.ResetAll;
										if (markup.IsSize || resetAll)
										{
											// A size change or reset updates the current metrics
											// and widens the line metrics used for the next line
											// break.
											metrics2 = this.GetFontMetrics(format, scale);
											metrics = this.CombineFontMetrics(metrics, metrics2);
										}
										if (markup.IsColor || resetAll)
										{
											// Colours are rebuilt so that a colour change in
											// markup applies from the next character on.
											color = (format.Color ?? Color.White) * (isStroke ? strokeTopColor.Value : topColor);
											colorBottom = (format.Color ?? Color.White) * (isStroke ? strokeBottomColor.Value : bottomColor);
										}

										chr.Skip(markup.Length - 1);
									}
								}
							}
						}
					}
				}
				finally
				{
					chr.Dispose();
				}
			}

			if (stroke)
			{
				// The formatting reached at the end of the last pass, including applied markup, is
				// copied back into the caller's formatting.
				formatting.CopyFrom(format);
			}

			batch.End();
		}

		public List<FontCollection> Fonts { get { return this.fonts; } }
		public SpriteFontManager Manager { get { return this.manager; } }

		/// <summary>
		/// Loaded reflects the default collection only.
		/// </summary>
		public bool Loaded { get { return this.defaultFont.Loaded; } }
	}
}
