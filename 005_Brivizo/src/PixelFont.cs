/*
 * Renders bitmap fonts whose glyphs are packed side by side in rows on one texture and described
 * by a JSON glyph list. Init walks that list to cut a SubTexture and build GlyphMetrics for each
 * code point. When the JSON has a "stroke" list, Init also builds a second set of stroke glyphs in
 * rows below the normal ones. Draw makes up to three passes over the text with one SpriteBatch,
 * and every pass uses the same caret arithmetic so the passes line up. Measure and GetChunks use
 * the same advances to size and split text, and Load plus FinalizeContent fill the font through
 * the content pipeline.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Brivizo.Gui;
using Brivizo.Serialization;
using Brivizo.OpenGL.WebGL;
using Brivizo.Internal;
using Brivizo.Text;
using Brivizo.Text.UnicodeExtensions;
using System.Linq;

namespace Brivizo {
	[DefaultMemberReflectability(MemberReflectability.PublicAndProtected)]
	public class PixelFont : IFont, IAsset {
		/// <summary>
		/// Pairs a glyph's sheet region with its metrics. Texture is null for blank glyphs, which
		/// only move the caret, and IgnoreColor makes Draw keep the glyph's own pixel colors
		/// instead of tinting them.
		/// </summary>
		private class Glyph {
			public readonly SubTexture Texture;
			public readonly GlyphMetrics Metrics;
			public readonly bool IgnoreColor;

			public Glyph(SubTexture texture, GlyphMetrics metrics, bool ignoreColor) {
				Texture = texture;
				Metrics = metrics;
				IgnoreColor = ignoreColor;
			}
		}
		private FontMetrics fontMetrics;
		/// <summary>
		/// Both pairs of maps are keyed by Unicode code point. strokes and strokeMetrics stay null
		/// unless the JSON has a "stroke" list, and GetGlyph may later add texture-less entries to
		/// strokes.
		/// </summary>
		private Dictionary<uint, GlyphMetrics> glyphMetrics;
		private Dictionary<uint, Glyph> glyphs;
		private Dictionary<uint, GlyphMetrics> strokeMetrics;
		private Dictionary<uint, Glyph> strokes;

		/// <summary>
		/// White on all four corners, used for IgnoreColor glyphs when the text color is fully
		/// opaque.
		/// </summary>
		private static HdrColors defaultColors = new HdrColors(HdrColor.White, HdrColor.White, HdrColor.White, HdrColor.White);
		private SpriteBatch _batch = null;

		/// <summary>
		/// Created on first use from GraphicsDevice.Current, so a device must exist before the
		/// first Draw; the batch is then reused by every later call.
		/// </summary>
		private SpriteBatch spriteBatch => _batch != null ? _batch : (_batch = new SpriteBatch(GraphicsDevice.Current));

		/// <summary>
		/// Leaves the font empty for the content pipeline; nothing can be drawn or measured until
		/// Init runs, normally through FinalizeContent.
		/// </summary>
		public PixelFont() {
		}

		public PixelFont(Texture texture, JsonValue json) : this(new SubTexture(texture), json) {
		}

		public PixelFont(SubTexture texture, JsonValue json) {
			Init(texture, json);
		}

		/// <summary>
		/// Builds every lookup table from the JSON, replacing earlier ones. The sheet is read as
		/// rows of cells, each Round(height) pixels tall, where height is the JSON ascent. Cells
		/// sit side by side with a one-pixel gap, starting at x = 1.
		/// </summary>
		public void Init(SubTexture texture, JsonValue json) {
			double ascent = 0, descent = json["descent"], height = json["ascent"], maxWidth = 0;
			for (var i = 0; i < json["glyphs"].Count; i++) {
				var glyph = json["glyphs"][i];
				// The widest cell in the list becomes the font's maximum width.
				maxWidth = Math.Max(maxWidth, glyph["width"]);
			}
			fontMetrics = new FontMetrics(json["ascent"], json["descent"], json["linegap"], ascent, descent, maxWidth, height);

			glyphMetrics = new Dictionary<uint, GlyphMetrics>();
			glyphs = new Dictionary<uint, Glyph>();
			var x = 1.0;
			var y = 0.0;
			for (var i = 0; i < json["glyphs"].Count; i++) {
				var node = json["glyphs"][i];
				// Only the first code point of "chr" is used. A later entry with the same code
				// point replaces the earlier one in both maps but still takes its own space in the
				// sheet.
				var chr = StringHelper.GetCodePointAt(node[@"chr"], 0);
				var blank = false;
				// Without an explicit blank flag, only U+0020 and U+3000 are blank. Blank glyphs
				// get no texture region and take no room in the sheet.
				if (node.ContainsKey("blank"))
					blank = node["blank"];
				else if (chr == 0x20 || chr == 0x3000)
					blank = true;
				var ignoreColor = false;
				if (node.ContainsKey("ignoreColor"))
					ignoreColor = node["ignoreColor"];
				double bearingX = 0;
				if (node.ContainsKey("bearingX"))
					bearingX = node["bearingX"];
				var newRow = false;
				if (node.ContainsKey("newRow"))
					newRow = node["newRow"];
				// Example: texture width 128, x = 120 and width 8 give 128 >= 128, so the glyph
				// moves to x = 1 of the next row. newRow wraps even blank entries.
				if ((!blank && (x + node["width"] >= texture.Width)) || newRow) {
					x = 1;
					y += Calc.Round(fontMetrics.Height);
				}

				// Advance is bearingX + width + the font-wide "advance" spacing. BearingY is the
				// ascent, so Draw puts the cell's top edge one ascent above the baseline.
				var metrics = new GlyphMetrics(bearingX, fontMetrics.Ascent, bearingX + node["width"] + json["advance"], bearingX, fontMetrics.Descent, bearingX + node["width"], fontMetrics.Ascent);
				glyphMetrics[chr] = metrics;
				glyphs[chr] = new Glyph(
					blank ? null :
					new SubTexture(
						texture,
						new Rectangle(Calc.Round(x), Calc.Round(y), Calc.Round(node["width"]), Calc.Round(fontMetrics.Height))
					),
					metrics,
					ignoreColor
				);
				if (!blank)
					x += node["width"] + 1;
			}
			// Moves past the last glyph row so stroke cells always start on a fresh row.
			y += Calc.Round(fontMetrics.Height);

			if (json.ContainsKey("stroke")) {
				strokeMetrics = new Dictionary<uint, GlyphMetrics>();
				strokes = new Dictionary<uint, Glyph>();
				x = 1;
				for (var i = 0; i < json["stroke"].Count; i++) {
					var node = json["stroke"][i];
					var chr = StringHelper.GetCodePointAt(node["chr"], 0);
					var blank = false;
					if (node.ContainsKey("blank"))
						blank = node["blank"];
					else if (chr == 0x20 || chr == 0x3000)
						blank = true;
					// Blank stroke entries are skipped outright; they store nothing and use no
					// sheet space.
					if (!blank) {
						var ignoreColor = false;
						if (node.ContainsKey("ignoreColor"))
							ignoreColor = node["ignoreColor"];

						double tw = 0;
						double tha = 0;
						// tw and tha come from the normal glyph with the same code point and stay
						// 0 when there is none.
						if (glyphs.ContainsKey(chr)) {
							tw = glyphs[chr].Texture.Width;
							tha = glyphs[chr].Metrics.AdvanceWidth;
						}

						// By default the stroke is centred on the normal glyph. A 5-pixel glyph
						// with a 7-pixel stroke gives bearingX = (5 - 7) / 2 = -1, one pixel of
						// stroke on each side.
						double bearingX = (tw - node["width"]) / 2;
						if (node.ContainsKey("bearingX"))
							bearingX = node["bearingX"];

						var newRow = false;
						if (node.ContainsKey("newRow"))
							newRow = node["newRow"];
						if ((!blank && (x + node["width"] >= texture.Width)) || newRow) {
							x = 1;
							y += Calc.Round(fontMetrics.Height);
						}

						// Taking the normal glyph's advance makes the stroke pass move the caret
						// exactly as the normal pass does. Only when there is no normal advance is
						// it derived from bearingX, the normal width and the spacing.
						var metrics = new GlyphMetrics(bearingX, fontMetrics.Ascent, tha == 0 ? bearingX + tw + json["advance"] : tha, bearingX, fontMetrics.Descent, bearingX + node["width"], fontMetrics.Ascent);
						strokeMetrics[chr] = metrics;
						strokes[chr] = new Glyph(
							blank ? null :
							new SubTexture(
								texture,
								new Rectangle(Calc.Round(x), Calc.Round(y), Calc.Round(node["width"]), Calc.Round(fontMetrics.Height))
							),
							metrics,
							ignoreColor
						);
						if (!blank)
							x += node["width"] + 1;
					}
				}
			}
		}

		public double GetStrokeSize(double fontSize) {
			return 0;
		}

		/// <summary>
		/// Falls back to '?' and returns null only when neither the character nor '?' exists. In
		/// stroke mode, a character with a normal glyph but no stroke gets a cached texture-less
		/// entry with the normal metrics, so the stroke pass still advances by the same amount.
		/// Stroke mode needs strokes to be non-null, which Draw ensures.
		/// </summary>
		private Glyph GetGlyph(uint chr, bool stroke) {
			if (!stroke) {
				Glyph glyph;
				if (!glyphs.TryGetValue(chr, out glyph)) {
					if (chr == '?')
						return null;
					return GetGlyph('?', stroke);
				}
				return glyph;
			} else {
				Glyph glyph;
				if (!strokes.TryGetValue(chr, out glyph)) {
					if (glyphs.ContainsKey(chr)) {
						strokes[chr] = new Glyph(null, glyphs[chr].Metrics, false);
						return strokes[chr];
					}
					if (chr == '?')
						return null;
					return GetGlyph('?', true);
				}
				return glyph;
			}
		}

		public void Draw(string text, int x, int y, Color color, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1, bool stroke = true, Color? strokeColor = null) {
			Draw(text, new Vector2(x, y), color, size, allowMarkup, visibleStartIndex, visibleEndIndex, stroke, strokeColor);
		}
		public void Draw(string text, Vector2 pos, Color color, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1, bool stroke = true, Color? strokeColor = null) {
			// size becomes the integer scale and color the base text color. Stroke colors default
			// to that same color when strokeColor is null.
			var formatting = new Formatting(size, false, false, false, false, color);
			Draw(text, 0, text.Length, formatting, 1, pos.X, pos.Y, HdrColor.White, HdrColor.White, stroke, strokeColor ?? color, strokeColor ?? color, null, null, allowMarkup, visibleStartIndex, visibleEndIndex);
		}
		public void DrawInto(string text, Rectangle area, Color color, HAlign hAlign, VAlign vAlign, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1, bool wrapped = true, bool stroke = true, Color? strokeColor = null) {
			// ScreenString does the wrapping and alignment. A negative visibleEndIndex keeps the
			// whole text visible.
			var screenString = new ScreenString(this, size, text, true) {
				Wrapped = wrapped,
				MaxWidth = area.Width,
				MaxHeight = area.Height,
				Color = color,
				AllowMarkup = allowMarkup
			};
			screenString.WordWrap();
			var pos = new Vector2(area.Left, area.Top);
			screenString.Draw(pos, HdrColor.White, stroke, strokeColor ?? color, null, null, new TextAlign(hAlign, vAlign), visibleStartIndex, visibleEndIndex < 0 ? text.Length : visibleEndIndex);
		}
		public void DrawAligned(string text, int x, int y, Color color, HAlign hAlign, VAlign vAlign, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1, bool stroke = true, Color? strokeColor = null) {
			DrawAligned(text, new Vector2(x, y), color, hAlign, vAlign, size, allowMarkup, visibleStartIndex, visibleEndIndex, stroke, strokeColor);
		}
		public void DrawAligned(string text, Vector2 pos, Color color, HAlign hAlign, VAlign vAlign, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1, bool stroke = true, Color? strokeColor = null) {
			// A zero-sized area with wrapping off makes the alignment relative to the point pos
			// itself.
			DrawInto(text, new Rectangle(Calc.Round(pos.X), Calc.Round(pos.Y), 0, 0), color, hAlign, vAlign, size, allowMarkup, visibleStartIndex, visibleEndIndex, false, stroke, strokeColor);
		}
		/// <summary>
		/// The scale argument is replaced by formatting.Size, and x and y are floored so nearest
		/// sampling stays sharp; y is the first line's baseline. Characters outside
		/// [visibleStartIndex, visibleEndIndex) are not drawn, but the caret still moves past them,
		/// so partly revealed text keeps its final layout.
		/// </summary>
		public void Draw(string text, int index, int length, Formatting formatting, double scale, double x, double y, HdrColor topColor, HdrColor bottomColor, bool stroke = false, HdrColor? strokeTopColor = null, HdrColor? strokeBottomColor = null, TextSelection selection = null, Color? selectionColor = null, bool allowMarkup = true, int visibleStartIndex = 0, int visibleEndIndex = -1) {
			scale = formatting.Size;
			// A font without stroke glyphs drops the stroke request, which also keeps GetGlyph
			// away from a null strokes map.
			stroke = stroke && strokes != null && strokes.Count > 0;
			x = Calc.Floor(x);
			y = Calc.Floor(y);
			if (visibleEndIndex < 0)
				visibleEndIndex = index + length;

			var batch = spriteBatch;
			var inBatch = false;
			// Selection is drawn only when it is non-empty, overlaps [index, index + length) and
			// has a color.
			var drawSelection = selection != null && selection.Length > 0 && selection.End >= index && selection.Start < index+length && selectionColor != null;
			Formatting formattingCopy = null;
			// 0 selection rectangles, 1 stroke text, 2 normal text
			for (var pass = 0; pass < 3; pass++) {
				if (pass == 0 && !drawSelection)
					continue;
				if (pass == 1 && !stroke)
					continue;

				if (pass == 0) {
					// Selection rectangles use their own linear batch. The first glyph pass ends
					// it and starts the glyph batch through BeginBatch, and that batch is closed
					// once after the loop, since pass 2 always runs.
					batch.Begin(BatchSortMode.None, TextureFilter.Linear, TextureWrap.Repeat, null);
				} else if (!inBatch) {
					inBatch = true;
					if (drawSelection)
						batch.End();
					BeginBatch(batch, scale);
				}

				// Each pass starts from a fresh clone so markup applied in one pass does not carry
				// into the next. With a single pass, the caller's formatting itself receives the
				// markup changes.
				if (stroke || drawSelection)
					formattingCopy = formatting.Clone();
				else
					formattingCopy = formatting;
				var fontMetrics = GetFontMetrics(formattingCopy, scale);
				var selMetrics = GetFontMetrics(formattingCopy, scale);
				var normalAndSel = pass == 0;
				var strokeAndSel = pass == 1;
				// The tint is the formatting color (white if none) times topColor and bottomColor,
				// or times the stroke colors in the stroke pass. This gives a vertical gradient
				// from color to color2.
				var color = (formattingCopy.Color ?? Color.White) * (!strokeAndSel ? topColor : (strokeTopColor ?? (HdrColor)Color.White));
				var color2 = (formattingCopy.Color ?? Color.White) * (!strokeAndSel ? bottomColor : (strokeBottomColor ?? (HdrColor)Color.White));
				var lineX = x;
				var caretX = lineX;
				var caretY = y;

				var end = index+length;
				var codePoints = StringHelper.CodePoints(text, index, end).GetEnumerator();
				try {
					while (codePoints.MoveNext()) {
						var character = codePoints.Current;
						if (!character.IsNonPrintableControl()) {
							switch (character) {
								case 0x0A:
								case 0x0D: // newlines
									caretX = lineX;
									caretY += fontMetrics.Linespace;
									// A CR followed directly by LF is consumed as one line break.
									if (character == 0x0D && codePoints.Next == 0x0A)
										codePoints.MoveNext();
									continue;
							}
							if (!normalAndSel) {
								var glyph = GetGlyph(character, strokeAndSel);
								if (glyph != null) {
									var adv = glyph.Metrics.AdvanceWidth * scale;
									if (formattingCopy.Kerning && codePoints.Next > 0) {
										var kerning = GetKerning(character, codePoints.Next, formattingCopy, scale);
										if (kerning != 0)
											adv += kerning * scale;
									}

									if (glyph.Texture != null) {
										// Opaque text tints normal glyphs and leaves IgnoreColor
										// glyphs white. Translucent text fades IgnoreColor glyphs
										// by alpha alone, so they keep their colors but match the
										// transparency.
										var colors = color.A == 1f && color2.A == 1f
											? glyph.IgnoreColor
												? defaultColors
												: new HdrColors(color, color, color2, color2)
											: glyph.IgnoreColor
												? new HdrColors(HdrColor.White * color.A, HdrColor.White * color.A, HdrColor.White * color2.A, HdrColor.White * color2.A)
												: new HdrColors(color, color, color2, color2);
										// Example: at scale 2 with bearingX 1 and bearingY 10, a
										// caret at (20, 50) draws the cell at (22, 30), twice its
										// pixel size.
										var rect = new RectangleF(caretX + glyph.Metrics.BearingX * scale, caretY - glyph.Metrics.BearingY * scale, glyph.Texture.Width * scale, glyph.Texture.Height * scale);
										if (codePoints.Index >= visibleStartIndex && codePoints.Index < visibleEndIndex)
											batch.Draw(glyph.Texture, rect, colors, SpriteEffects.None, 0);
									}
									caretX += adv;
								}
							} else {
								// The selection pass uses the metrics for the rounded formatting
								// size, so each rectangle is one advance wide and one line space
								// tall, starting at the ascent.
								var stroke_gm = GetGlyphMetrics(character, formattingCopy, scale);
								var sel_adv = stroke_gm.AdvanceWidth;
								if (formattingCopy.Kerning && codePoints.Next > 0) {
									var kerning = GetKerning(character, codePoints.Next, formattingCopy, scale);
									if (kerning != 0)
										sel_adv += kerning;
								}
								if (codePoints.Index >= selection.Start && codePoints.Index < selection.End) {
									var rect = new RectangleF(caretX, caretY - selMetrics.Ascent, sel_adv, selMetrics.Linespace);
									if (codePoints.Index >= visibleStartIndex && codePoints.Index < visibleEndIndex) {
										batch.DrawRectangle(rect, selectionColor.Value, 0);
									}
								}
								caretX += sel_adv;
							}
						} else if (allowMarkup && character == 6) {
							var tag = Markup.Read(text, codePoints.Index);
							if (tag != null && !tag.IsSize) {
								formattingCopy.ApplyMarkup(tag);
								if (tag.IsColor || tag.ResetAll) {
									color = (formattingCopy.Color ?? Color.White) * (!strokeAndSel ? topColor : (strokeTopColor ?? (HdrColor)Color.White));
									color2 = (formattingCopy.Color ?? Color.White) * (!strokeAndSel ? bottomColor : (strokeBottomColor ?? (HdrColor)Color.White));
								}
								// MoveNext has already consumed the tag's first code point, hence
								// Length - 1.
								codePoints.Skip(tag.Length - 1);
							}
						}
					}
				} finally {
					codePoints.Dispose();
				}
			}
			batch.End();
		}
		public WordSize Measure(string text, Formatting formatting, double scale, bool allowMarkup) {
			return Measure(text, 0, text.Length, formatting, scale, allowMarkup);
		}

		/// <summary>
		/// Measures the run as a single line, because a width of uint.MaxValue lets GetChunks yield
		/// one chunk for the whole run. GetChunks applies formatting.Size as the scale itself.
		/// </summary>
		public WordSize Measure(string text, int index, int length, Formatting formatting, double scale, bool allowMarkup) {
			scale = 1.0;

			return GetChunks(text, index, length, uint.MaxValue, formatting, scale, allowMarkup).FirstOrDefault().Size;
		}

		/// <summary>
		/// size is rounded to a whole multiple. Example: 1.4 returns the base metrics and 2.6 gives
		/// metrics for size 3. Scale, bold and italic do not affect the result.
		/// </summary>
		public FontMetrics GetFontMetrics(double size, double scale, bool bold, bool italic) {
			scale = 1;
			size = Calc.Round(size);
			return size == 1 ? fontMetrics : new FontMetrics(fontMetrics, size);
		}

		public FontMetrics GetFontMetrics(Formatting formatting, double scale) {
			return GetFontMetrics(formatting.Size, scale, formatting.Bold, formatting.Italic);
		}

		public GlyphMetrics GetGlyphMetrics(char c, double size, double scale, bool bold, bool italic) {
			return GetGlyphMetrics((uint)c, size, scale, bold, italic);
		}

		/// <summary>
		/// Missing characters fall back to '?'. When '?' is missing too, the default value is
		/// returned.
		/// </summary>
		public GlyphMetrics GetGlyphMetrics(uint c, double size, double scale, bool bold, bool italic) {
			scale = 1;
			size = Calc.Round(size);
			// A tab is four space advances plus three space bearings; example: advance 4 and
			// bearing 1 give 4*4 + 1*3 = 19.
			if (c == '\t') {
				var spaceMetrics = GetGlyphMetrics(' ', size, scale, bold, italic);
				return new GlyphMetrics(
					spaceMetrics.BearingX,
					spaceMetrics.BearingY,
					spaceMetrics.AdvanceWidth * 4 + spaceMetrics.BearingX * 3,
					spaceMetrics.XMin,
					spaceMetrics.YMin,
					spaceMetrics.XMax,
					spaceMetrics.YMax
				);
			}
			GlyphMetrics metrics;
			if (!glyphMetrics.TryGetValue(c, out metrics)) {
				if (c == '?')
					return default(GlyphMetrics);
				return GetGlyphMetrics('?', size, scale, bold, italic);
			}
			return size == 1 ? metrics : new GlyphMetrics(metrics, size);
		}

		public GlyphMetrics GetGlyphMetrics(char c, Formatting formatting, double scale) {
			return GetGlyphMetrics((uint)c, formatting.Size, scale, formatting.Bold, formatting.Italic);
		}

		public GlyphMetrics GetGlyphMetrics(uint c, Formatting formatting, double scale) {
			return GetGlyphMetrics(c, formatting.Size, scale, formatting.Bold, formatting.Italic);
		}

		public double GetKerning(char left, char right, double size, double scale, bool bold, bool italic) {
			return GetKerning((uint)left, (uint)right, size, scale, bold, italic);
		}

		/// <summary>
		/// No kerning pairs exist; every pair returns 0.
		/// </summary>
		public double GetKerning(uint left, uint right, double size, double scale, bool bold, bool italic) {
			scale = 1;
			return 0;
		}

		public double GetKerning(char left, char right, Formatting formatting, double scale) {
			return GetKerning((uint)left, (uint)right, formatting.Size, scale, formatting.Bold, formatting.Italic);
		}
		public double GetKerning(uint left, uint right, Formatting formatting, double scale) {
			return GetKerning(left, right, formatting.Size, scale, formatting.Bold, formatting.Italic);
		}

		/// <summary>
		/// Splits the run into pieces narrower than maxWidth, breaking before the character that
		/// would reach it. Advances are the size-1 metrics times formatting.Size, and lengths are
		/// string index spans. Markup other than size tags is applied to the caller's formatting,
		/// while ascent, descent and line gap are taken once from the starting formatting.
		/// </summary>
		public IEnumerable<WordChunk> GetChunks(string text, int index, int length, double maxWidth, Formatting formatting, double scale, bool allowMarkup) {
			scale = formatting.Size;

			var end = index+length;
			var metrics = GetFontMetrics(formatting, scale);

			var xOff = 0.0;
			var lastEnd = index;

			using (var codePoints = StringHelper.CodePoints(text, index, end).GetEnumerator()) {
				while (codePoints.MoveNext()) {
					var character = codePoints.Current;
					if (!character.IsNonPrintableControl()) {
						var advance = GetGlyphMetrics(character, 1, 1, formatting.Bold, formatting.Italic).AdvanceWidth;
						if (formatting.Kerning && codePoints.Next > 0) {
							var kerning = GetKerning(character, codePoints.Next, formatting, 1);
							if (kerning != 0)
								advance += kerning;
						}
						advance *= scale;

						// Example: maxWidth 20, xOff 16 and advance 6 give 22 >= 20, so a chunk of
						// width 16 ends here and this character starts the next one. If the first
						// character alone reaches maxWidth, a zero-length, zero-width chunk comes
						// first.
						if (xOff+advance >= maxWidth) {
							yield return new WordChunk(new WordSize(metrics.Ascent, metrics.Descent, metrics.Linegap, xOff), codePoints.Index-lastEnd);
							xOff = 0;
							lastEnd = codePoints.Index;
						}
						xOff += advance;
					} else if (allowMarkup && character == 6) {
						var tag = Markup.Read(text, codePoints.Index);
						if (tag != null && !tag.IsSize) {
							formatting.ApplyMarkup(tag);
							codePoints.Skip(tag.Length - 1);
						}
					}
				}
			}
			if (end-lastEnd > 0)
				yield return new WordChunk(new WordSize(metrics.Ascent, metrics.Descent, metrics.Linegap, xOff), end-lastEnd);
		}

		/// <summary>
		/// Glyph passes sort by texture and sample with nearest filtering so pixel glyphs stay
		/// sharp when scaled. Subclasses can override this and receive the scale in use.
		/// </summary>
		protected virtual void BeginBatch(SpriteBatch batch, double scale) {
			batch.Begin(BatchSortMode.Texture, TextureFilter.Nearest, TextureWrap.Repeat);
		}

		public bool Ready => Loaded;
		public bool Loaded { get; protected set; }
		public string Name { get; protected set; }

		public event AssetLoadedHandler OnLoad;
		/// <summary>
		/// Held only between Load and a successful FinalizeContent.
		/// </summary>
		private Texture assetTexture;
		private FileResult<TextFile> assetJson;
		/// <summary>
		/// With no arguments, the image is a .png with premultiplied alpha, no mipmaps and canvas
		/// disposal.
		/// </summary>
		public void Load(ContentManager content, string file, string name, params object[] args) {
			if (args == null || args.Length == 0) {
				Load(content, file, ".png", name, true, false, true);
				return;
			}
			if (args.Length == 1) {
				Load(content, file, (string)args[0], name, true, false, true);
				return;
			}
			// More arguments must be in the order extension, premultiplyAlpha, mipmapped,
			// disposeCanvas, or the casts throw; those left out keep the defaults above.
			Load(content, file, (string)args[0], name, (bool)args[1], args.Length > 2 && (bool)args[2], args.Length < 4 || (bool)args[3]);
		}
		private void Load(ContentManager content, string file, string ext, string name, bool premultiplyAlpha, bool mipmapped, bool disposeCanvas) {
			if (!ext.StartsWith("."))
				ext = "." + ext;
			var imgFile = file + ext;
			// Strips the content root and one following separator from the image path. Example:
			// root "Content" and file "Content/fonts/small" give "fonts/small.png". The JSON path
			// keeps its full form.
			if (imgFile.StartsWith(content.ContentRoot) && imgFile.Length > content.ContentRoot.Length)
				imgFile = imgFile.Substring(content.ContentRoot.Length + 1);
			Name = name;
			assetTexture = content.LoadTexture(imgFile, premultiplyAlpha, mipmapped, disposeCanvas);
			assetJson = File.Load<TextFile>(file + ".json");
		}

		/// <summary>
		/// Does nothing until both the texture and the JSON have loaded, so it can be called
		/// repeatedly. On success it builds the tables through Init, marks the font loaded, drops
		/// the pending assets and raises OnLoad.
		/// </summary>
		public void FinalizeContent() {
			if (assetJson.Loaded && assetTexture.Loaded) {
				Init((SubTexture)assetTexture, Json.Parse(assetJson.Value.Contents));
				Loaded = true;
				assetTexture = null;
				assetJson = null;
				if (OnLoad != null)
					OnLoad(this);
			}
		}
	}
}
