using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SharpFont;
// GlyphMetrics conflicts.
using GlyphMetrics = Brivizo.Graphics.GlyphMetrics;

namespace Brivizo.FNAEXT
{
	/// <summary>
	/// A font file read by FreeType. The face keeps its size between calls, so glyphs are rendered
	/// one at a time on the thread that draws.
	/// </summary>
	public class FNAFontProvider : IFontProvider, IDisposable
	{
		static Library ftLibrary;
		Dictionary<uint, GlyphMetrics> glyphMetrics = new Dictionary<uint, GlyphMetrics>();

		/// <summary>
		/// Reads a TrueType or OpenType file held in memory; a file FreeType can't read, or one
		/// without outlines, throws FreeTypeException.
		/// </summary>
		public FNAFontProvider(byte[] file)
		{
			FTFont = new Face(FTLibrary, file);
			if (FTFont.UnitsPerEM == 0)
			{
				FTFont.Dispose();
				throw new FreeTypeException(Error.InvalidFileFormat);
			}
			var box = FTFont.BBox;
			UnitsPerEm = FTFont.UnitsPerEM;
			Metrics = new FontMetrics(FTFont.Ascender, FTFont.Descender, FTFont.Height - (FTFont.Ascender - FTFont.Descender), box.Left, box.Bottom, box.Right, box.Top);
		}

		/// <summary>
		/// The FreeType library all faces are opened with.
		/// </summary>
		public static Library FTLibrary
		{
			get
			{
				if (ftLibrary == null)
					ftLibrary = new Library();
				return ftLibrary;
			}
		}

		public Face FTFont { get; private set; }

		public double UnitsPerEm { get; private set; }

		public FontMetrics Metrics { get; private set; }

		public bool HasChar(uint c)
		{
			return FTFont.GetCharIndex(c) != 0;
		}

		public GlyphMetrics GetGlyphMetrics(uint c)
		{
			GlyphMetrics metrics;
			if (!glyphMetrics.TryGetValue(c, out metrics))
			{
				// Unscaled, the slot's metrics are font units in the raw values.
				FTFont.LoadGlyph(FTFont.GetCharIndex(c), LoadFlags.NoScale, LoadTarget.Normal);
				var m = FTFont.Glyph.Metrics;
				double left = m.HorizontalBearingX.Value, top = m.HorizontalBearingY.Value;
				metrics = new GlyphMetrics(left, top, m.HorizontalAdvance.Value, left, top - m.Height.Value, left + m.Width.Value, top);
				glyphMetrics[c] = metrics;
			}
			return metrics;
		}

		public double GetKerning(uint left, uint right)
		{
			if (!FTFont.HasKerning)
				return 0;
			return FTFont.GetKerning(FTFont.GetCharIndex(left), FTFont.GetCharIndex(right), KerningMode.Unscaled).X.Value;
		}

		/// <summary>
		/// Renders a character at a size in pixels per em into one cell of coverage bytes (row by
		/// row, a clear pixel around it): the glyph and, for a stroke size above 0, its outline of
		/// that radius in a second cell of the same size. Left and top lead from the pen on the
		/// baseline to the cell's top left corner.
		/// </summary>
		internal void RenderGlyph(uint c, double pixelSize, double strokeSize, out int left, out int top, out int width, out int height, out byte[] fill, out byte[] stroke)
		{
			FTFont.SetCharSize(0, pixelSize, 72, 72);
			FTFont.LoadGlyph(FTFont.GetCharIndex(c), LoadFlags.Default, LoadTarget.Normal);
			using (var glyph = FTFont.Glyph.GetGlyph())
			using (var fillGlyph = glyph.ToBitmap(RenderMode.Normal, new FTVector26Dot6(0, 0), false).ToBitmapGlyph())
			{
				BitmapGlyph strokeGlyph = null;
				if (strokeSize > 0)
				{
					using (var stroker = new Stroker(FTLibrary))
					{
						stroker.Set(Calc.Round(strokeSize * (1 << 6)), StrokerLineCap.Round, StrokerLineJoin.Round, 0);
						strokeGlyph = glyph.Stroke(stroker, false).ToBitmap(RenderMode.Normal, new FTVector26Dot6(0, 0), true).ToBitmapGlyph();
					}
				}

				try
				{
					left = fillGlyph.Left;
					top = fillGlyph.Top;
					int right = left + fillGlyph.Bitmap.Width, bottom = top - fillGlyph.Bitmap.Rows;
					if (strokeGlyph != null)
					{
						left = Math.Min(left, strokeGlyph.Left);
						top = Math.Max(top, strokeGlyph.Top);
						right = Math.Max(right, strokeGlyph.Left + strokeGlyph.Bitmap.Width);
						bottom = Math.Min(bottom, strokeGlyph.Top - strokeGlyph.Bitmap.Rows);
					}
					left -= 1;
					top += 1;
					width = right + 1 - left;
					height = top - (bottom - 1);

					fill = Coverage(fillGlyph, left, top, width, height);
					stroke = strokeGlyph == null ? null : Coverage(strokeGlyph, left, top, width, height);
				}
				finally
				{
					if (strokeGlyph != null)
						strokeGlyph.Dispose();
				}
			}
		}

		/// <summary>
		/// The bitmap's bytes placed in a cell whose top left is at (left, top) from the pen.
		/// </summary>
		static byte[] Coverage(BitmapGlyph glyph, int left, int top, int width, int height)
		{
			var bitmap = glyph.Bitmap;
			if (bitmap.PixelMode != PixelMode.Gray)
				throw new NotSupportedException("Unsupported pixel mode for Freetype bitmap '" + bitmap.PixelMode + "' in FNAFontProvider");
			var cell = new byte[width * height];
			int x0 = glyph.Left - left, y0 = top - glyph.Top;
			for (int y = 0; y < bitmap.Rows; y++)
				Marshal.Copy(bitmap.Buffer + y * bitmap.Pitch, cell, (y0 + y) * width + x0, bitmap.Width);
			return cell;
		}

		public void Dispose()
		{
			FTFont.Dispose();
		}
	}
}
