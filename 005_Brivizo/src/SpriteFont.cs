using System.IO;
using Brivizo.FNAEXT;
using Brivizo.Text;
using SharpFont;

namespace Brivizo
{
	/// <summary>
	/// A font as ContentManager.LoadFont gives it: one face drawn through the atlas of a
	/// SpriteFontManager, a line at a time, without markup. Positions are on the baseline; sizes in
	/// pixels per em. A FontCollection takes up to four of them as the styles of a MultiFont.
	/// </summary>
	public class SpriteFont : IAsset
	{
		/// <summary>
		/// The bytes of a font file, which File.Load gives a loading font.
		/// </summary>
		[LoadableFrom(FileType.Binary)]
		class FontFile : IFileResult
		{
			public readonly byte[] Data;

			public FontFile(BinaryData data)
			{
				Data = ((IBinaryDataDotNet)data).Data;
			}
		}

		/// <summary>
		/// A font that a ContentManager loads.
		/// </summary>
		SpriteFont()
		{
		}

		public SpriteFontManager Manager { get; private set; }

		/// <summary>
		/// The face, once loaded.
		/// </summary>
		public Font Font { get; private set; }

		public string Name { get; private set; }

		public bool Loaded
		{
			get { return Font != null; }
		}

		public bool Ready
		{
			get { return Loaded; }
		}

		public event AssetLoadedHandler OnLoad;

		/// <summary>
		/// Reads the file on a loading thread; the face is made when File hands it over, on the
		/// game's thread. args are the SpriteFontManager and the scale of every size (default 1). A
		/// file FreeType can't read fails there with FileLoadException.
		/// </summary>
		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			Manager = (SpriteFontManager)args[0];
			var scale = args.Length > 1 ? System.Convert.ToDouble(args[1]) : 1;
			File.Load<FontFile>(file, result =>
			{
				try
				{
					Font = new Font(new FNAFontProvider(((FileResult<FontFile>)result).Value.Data), scale);
				}
				catch (FreeTypeException e)
				{
					throw new FileLoadException("The font '" + file + "' could not be read: " + e.Message, file, e);
				}
				if (OnLoad != null)
					OnLoad(this);
			});
		}

		public void FinalizeContent()
		{
		}

		/// <summary>
		/// The width of the widest line and the height from the ascent of the first line to the
		/// descent of the last, times scale.
		/// </summary>
		public Vector2 Measure(string text, double size, double scale = 1, bool kerning = true)
		{
			var metrics = Font.GetFontMetrics(size);
			double width = 0, lineWidth = 0, height = metrics.Linesize;
			var chr = StringHelper.CodePoints(text).GetEnumerator();
			while (chr.MoveNext())
			{
				if (chr.Current == Escape.Linefeed)
				{
					lineWidth = 0;
					height += metrics.Linespace;
					continue;
				}
				lineWidth += Advance(chr.Current, chr.Next, size, kerning);
				if (lineWidth > width)
					width = lineWidth;
			}
			return new Vector2(width * scale, height * scale);
		}

		double Advance(uint chr, uint next, double size, bool kerning)
		{
			var advance = Font.GetGlyphMetrics(chr, size).AdvanceWidth;
			if (kerning && next > 0)
				advance += Font.GetKerningValue(chr, next, size / Font.UnitsPerEm);
			return advance;
		}

		public void Draw(string text, double size, Vector2 pos, HdrColor color, bool drawShadow)
		{
			Draw(text, size, pos, color, color, drawShadow);
		}

		/// <summary>
		/// Draws the text coloured from color0 at the top to color1 at the bottom: of each glyph, or
		/// with homogenize of the line, so every glyph shows the part of the colours at its height.
		/// drawShadow draws the outline of the glyphs under them first, in the shadow colours
		/// (black when not given).
		/// </summary>
		public void Draw(string text, double size, Vector2 pos, HdrColor color0, HdrColor color1, bool drawShadow = false,
			HdrColor? shadowColor0 = null, HdrColor? shadowColor1 = null, bool homogenize = false)
		{
			var batch = Manager.FontBatch;
			batch.Begin(false, BatchSortMode.None, TextureFilter.Linear, TextureWrap.Repeat, null);
			if (drawShadow)
				DrawGlyphs(batch, text, size, pos, shadowColor0 ?? HdrColor.Black, shadowColor1 ?? shadowColor0 ?? HdrColor.Black, homogenize, true);
			DrawGlyphs(batch, text, size, pos, color0, color1, homogenize, false);
			batch.End();
		}

		void DrawGlyphs(SpriteFontBatch batch, string text, double size, Vector2 pos, HdrColor color0, HdrColor color1, bool homogenize, bool stroke)
		{
			var metrics = Font.GetFontMetrics(size);
			double x = pos.X, y = pos.Y;
			var chr = StringHelper.CodePoints(text).GetEnumerator();
			while (chr.MoveNext())
			{
				if (chr.Current == Escape.Linefeed)
				{
					x = pos.X;
					y += metrics.Linespace;
					continue;
				}
				var glyph = Manager.RequestGlyph(Font, chr.Current, size);
				if (glyph == null)
				{
					// No room: what is queued is drawn before the atlas frees the regions used longest ago.
					batch.End();
					Manager.InvalidateRegionLRU();
					glyph = Manager.RequestGlyph(Font, chr.Current, size);
					batch.Begin(false, BatchSortMode.None, TextureFilter.Linear, TextureWrap.Repeat, null);
				}
				if (glyph != null)
				{
					batch.DrawGlyph(glyph, new RectangleF(x + glyph.BearingX, y - glyph.Ascent, glyph.Texture.Width, glyph.Texture.Height),
						homogenize ? HdrColor.Lerp(color0, color1, glyph.TopAlpha) : color0,
						homogenize ? HdrColor.Lerp(color0, color1, glyph.BottomAlpha) : color1, stroke);
					glyph.Region.LastUsed = Platform.Time;
				}
				x += Advance(chr.Current, chr.Next, size, true);
			}
		}

		/// <summary>
		/// Draws the text placed in the area by the alignment; an empty area aligns it to its corner.
		/// </summary>
		public void DrawAligned(string text, double size, RectangleF area, TextAlign align, HdrColor color0, HdrColor color1,
			bool drawShadow, HdrColor shadowColor0, HdrColor shadowColor1)
		{
			var measured = Measure(text, size);
			var x = area.X + (area.Width - measured.X) * (int)align.Horizontal / 2;
			var y = area.Y + (area.Height - measured.Y) * (int)align.Vertical / 2 + Font.GetFontMetrics(size).Ascent;
			Draw(text, size, new Vector2(x, y), color0, color1, drawShadow, shadowColor0, shadowColor1);
		}
	}
}
