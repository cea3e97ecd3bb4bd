/*
 * Draws into the SDL surface held by an SDLBitmap. It fills rectangles, blits or scales other
 * canvases onto it, and renders text one glyph at a time. For text, each glyph is loaded through
 * the font's FreeType face and rasterized to an 8-bit gray bitmap, either as a filled glyph or as
 * its stroked outline. That bitmap becomes a temporary SDL surface whose palette maps gray level
 * to the requested colour's alpha; it is blended onto the target and then freed. The constructor
 * caches the raw surface pointer, so the SDLBitmap must outlive the context, and Dispose frees
 * nothing.
 */
using System;
using SharpFont;
using SharpFont.PostScript;
using SharpFont.Cache;
using SharpFont.TrueType;
using SharpFont.Bdf;
using SharpFont.MultipleMasters;
using SharpFont.Type1;
// GlyphMetrics conflicts.
using GlyphMetrics = Brivizo.Graphics.GlyphMetrics;

using SDL2;

namespace Brivizo.FNAEXT
{
    /// <summary>
    /// Represents a FNA context that can manipulate Canvases and draw things into them.
    /// </summary>
    public class CanvasContext : ICanvasContext
    {
        #region Private fields

        /// <summary>
        /// The target bitmap; surface caches its SDL surface pointer, which every draw writes into.
        /// </summary>
        SDLBitmap bitmap;
        IntPtr surface;

        #endregion
        #region Constructors

        public CanvasContext(SDLBitmap bitmap)
        {
            this.bitmap = bitmap;
            this.surface = this.bitmap.bitmap;
        }
        #endregion

        #region Interface methods
        /// <summary>
        /// Clears the entire context.
        /// </summary>
        public void Clear(RectangleF? rectangle = null)
        {
            this.Clear(Color.Transparent, rectangle);
        }

        /// <summary>
        /// Clears the entire context using a certain color.
        /// </summary>
        public void Clear(Color color, RectangleF? rectangle = null)
        {
            // With no rectangle the fill covers the whole bitmap starting at (0,0); otherwise the
            // RectangleF is converted with ToSDL2Rect.
            SDL.SDL_Rect rect;
            if (rectangle == null)
            {
                rect = (SDL.SDL_Rect)new SDL.SDL_Rect() { x = 0, y = 0, w = bitmap.Width, h = bitmap.Height };
            }
            else
            {
                rect = ((RectangleF)rectangle).ToSDL2Rect();
            }

            // The colour's packed value is passed unchanged to SDL_FillRect as the raw pixel value
            // for this surface.
            SDL.SDL_FillRect(this.surface, ref rect, (uint)color.Packed);
        }

        /// <summary>
        /// Draws one Canvas into the Canvas of the context.
        /// </summary>
        public void Draw(Canvas source, PointF destination)
        {
            // Passing IntPtr.Zero as the source rectangle blits the whole source. SDL_BlitSurface
            // does not scale, so the destination rect only supplies the position.
            SDL.SDL_Rect destRect = destination.ToSDL2Rect();
            SDL.SDL_BlitSurface(((SDLBitmap)source.Bitmap).bitmap, IntPtr.Zero, this.surface, ref destRect);
        }

        /// <summary>
        /// Draws one Canvas into the Canvas of the context.
        /// </summary>
        public void Draw(Canvas source, PointF destination, RectangleF? sourceRect = null)
        {
            // A null sourceRect selects the full source canvas, from 0,0 to Width by Height.
            SDL.SDL_Rect srcRect = (SDL.SDL_Rect)(sourceRect == null ? new SDL.SDL_Rect() { x = 0, y = 0, w = source.Width, h = source.Height } : ((RectangleF)sourceRect).ToSDL2Rect());
            IntPtr srcSurface = ((SDLBitmap)source.Bitmap).bitmap;
            SDL.SDL_Rect destRect = destination.ToSDL2Rect();
            SDL.SDL_BlitSurface(srcSurface, ref srcRect, this.surface, ref destRect);
        }

        /// <summary>
        /// Draws one Canvas into the Canvas of the context.
        /// </summary>
        public void Draw(Canvas source, RectangleF destRect, RectangleF? sourceRect = null)
        {
            SDL.SDL_Rect srcRect = (SDL.SDL_Rect)(sourceRect == null ? new SDL.SDL_Rect() { x = 0, y = 0, w = source.Width, h = source.Height } : ((RectangleF)sourceRect).ToSDL2Rect());
            IntPtr srcSurface = ((SDLBitmap)source.Bitmap).bitmap;
            SDL.SDL_Rect dstRect = destRect.ToSDL2Rect();
            // SDL_BlitScaled stretches the source region to fill the width and height of dstRect.
            SDL.SDL_BlitScaled(srcSurface, ref srcRect, this.surface, ref dstRect);
        }

        /// <summary>
        /// Draws one Canvas into the Canvas of the context at a certain opacity.
        /// </summary>
        public void Draw(Canvas source, Point destination, float opacity, RectangleF? sourceRect = null)
        {
            SDL.SDL_Rect srcRect = (SDL.SDL_Rect)(sourceRect == null ? new SDL.SDL_Rect() { x = 0, y = 0, w = source.Width, h = source.Height } : ((RectangleF)sourceRect).ToSDL2Rect());
            IntPtr srcSurface = ((SDLBitmap)source.Bitmap).bitmap;
            SDL.SDL_Rect destRect = destination.ToSDL2Rect();
            // Opacity becomes an 8-bit alpha modulation by flooring opacity*255: 1.0 gives 255 and
            // 0.5 gives 127.
            byte alpha = (byte)(Math.Floor(opacity * 255));
            // The alpha mod is set on the source canvas's own surface, so it is put back to 255
            // after the blit; otherwise later draws of that canvas would stay faded. When alpha is
            // already 255 nothing changed, so the reset is skipped.
            SDL.SDL_SetSurfaceAlphaMod(srcSurface, alpha);
            SDL.SDL_BlitSurface(srcSurface, ref srcRect, this.surface, ref destRect);
            if (alpha != 255)
            {
                SDL.SDL_SetSurfaceAlphaMod(srcSurface, 255);
            }
        }

        /// <summary>
        /// Draws one Canvas into the Canvas of the context at a certain opacity.
        /// </summary>
        public void Draw(Canvas source, Rectangle destRect, float opacity, RectangleF? sourceRect = null)
        {
            SDL.SDL_Rect srcRect = (SDL.SDL_Rect)(sourceRect == null ? new SDL.SDL_Rect() { x = 0, y = 0, w = source.Width, h = source.Height } : ((RectangleF)sourceRect).ToSDL2Rect());
            IntPtr srcSurface = ((SDLBitmap)source.Bitmap).bitmap;
            SDL.SDL_Rect dstRect = destRect.ToSDL2Rect();
            byte alpha = (byte)(Math.Floor(opacity * 255));
            // Same set-then-restore alpha sequence as the point overload, but the blit is scaled
            // to destRect.
            SDL.SDL_SetSurfaceAlphaMod(srcSurface, alpha);
            SDL.SDL_BlitScaled(srcSurface, ref srcRect, this.surface, ref dstRect);
            if (alpha != 255)
            {
                SDL.SDL_SetSurfaceAlphaMod(srcSurface, 255);
            }
        }

        /// <summary>
        /// Lays text out left to right with position as the baseline origin. Each glyph goes at x +
        /// BearingX and y - BearingY, then x advances by AdvanceWidth. A newline resets x to
        /// position.X and moves y down by the font's line spacing. Code points with no glyph (index
        /// 0) are skipped without advancing.
        /// </summary>
        public void DrawText(Font font, string text, Color color, double fontSize, PointF position, bool kerning = true)
        {
            // Scale from font units to output size. With 2048 units per em and size 16, one unit
            // is 16/2048 = 0.0078125; this value is passed to the kerning lookup.
            double unitScalar = 1.0 / font.UnitsPerEm * fontSize;

            double x = position.X;
            double y = position.Y;

            Face ftFont = ((FNAFontProvider)font.Provider).FTFont;

            // The size is set at 72 dpi on both axes, so one point equals one pixel. A zero width
            // tells FreeType to use the height.
            ftFont.SetCharSize(0, fontSize, 72, 72);

            // Code points are read through an enumerator that also exposes the previous code
            // point, Prev, which kerning uses. The finally block disposes it even if a glyph call
            // throws.
            var codePoints = StringHelper.CodePoints(text).GetEnumerator();
            try
            {
                while (codePoints.MoveNext())
                {
                    uint ch = codePoints.Current;
                    if (ch == '\n')
                    {
                        x = position.X;
                        y += font.GetFontMetrics(fontSize).Linespace;
                        continue;
                    }

                    uint index = ftFont.GetCharIndex(ch);
                    if (index == 0)
                    {
                        continue;
                    }

                    // Loads and renders the glyph into the face's glyph slot. The slot is reused
                    // by the next LoadGlyph, so its bitmap is copied to a surface right away.
                    ftFont.LoadGlyph(index, LoadFlags.Default, LoadTarget.Normal);
                    ftFont.Glyph.RenderGlyph(RenderMode.Normal);

                    // ToSurface returns IntPtr.Zero for an empty bitmap, such as a space. That
                    // skips the blit, but x still advances.
                    IntPtr surface = ToSurface(ftFont.Glyph.Bitmap, color);
                    GlyphMetrics metrics = font.GetGlyphMetrics(ch, fontSize);
                    if (surface != IntPtr.Zero)
                    {
                        SDL.SDL_Rect dest = new SDL.SDL_Rect
                        {
                            x = Calc.Floor(x + metrics.BearingX),
                            y = Calc.Floor(y - metrics.BearingY)
                        };

                        // Kerning applies only when a previous code point exists. The pair value,
                        // scaled by unitScalar, is truncated to whole pixels.
                        if (kerning && codePoints.Prev > 0)
                        {
                            dest.x += (int)font.GetKerningValue(codePoints.Prev, ch, unitScalar);
                        }

                        // Blend mode makes the palette alpha (coverage) composite over the
                        // existing pixels instead of replacing them. The temporary surface is
                        // freed right after the blit.
                        SDL.SDL_SetSurfaceBlendMode(surface, SDL.SDL_BlendMode.SDL_BLENDMODE_BLEND);
                        SDL.SDL_BlitSurface(surface, IntPtr.Zero, this.surface, ref dest);
                        SDL.SDL_FreeSurface(surface);
                    }

                    x += metrics.AdvanceWidth;
                }
            }
            finally
            {
                codePoints.Dispose();
            }

        }

        /// <summary>
        /// Same layout loop as DrawText, but it draws each glyph's outline. The glyph is stroked
        /// with round caps and joins, rasterized, and placed by the bitmap's Left and Top offsets
        /// instead of the metric bearings. x still advances by AdvanceWidth.
        /// </summary>
        public void StrokeText(Font font, string text, Color color, double fontSize, PointF position, double strokeSize, bool kerning = true)
        {
            double unitScalar = 1.0 / font.UnitsPerEm * fontSize;

            double x = position.X;
            double y = position.Y;

            Face ftFont = ((FNAFontProvider)font.Provider).FTFont;
            ftFont.SetCharSize(0, fontSize, 72, 72);

            // One stroker is built per call from the shared FreeType library and disposed at the
            // end.
            Stroker stroker = new Stroker(FNAFontProvider.FTLibrary);

            // The stroke radius is in 26.6 fixed point, so strokeSize 1.5 becomes Floor(1.5*64) =
            // 96.
            stroker.Set(Calc.Floor(strokeSize * (1 << 6)), StrokerLineCap.Round, StrokerLineJoin.Round, 0);

            var codePoints = StringHelper.CodePoints(text).GetEnumerator();
            try
            {
                while (codePoints.MoveNext())
                {
                    uint ch = codePoints.Current;
                    if (ch == '\n')
                    {
                        x = position.X;
                        y += font.GetFontMetrics(fontSize).Linespace;
                        continue;
                    }

                    uint index = ftFont.GetCharIndex(ch);
                    if (index == 0)
                    {
                        continue;
                    }

                    ftFont.LoadGlyph(index, LoadFlags.Default, LoadTarget.Normal);

                    Glyph glyph = ftFont.Glyph.GetGlyph();
                    // Stroke is called with false, which leaves the source glyph in place, so it
                    // is disposed explicitly. Only the stroked copy is rasterized.
                    Glyph strokedGlyph = glyph.Stroke(stroker, false);
                    glyph.Dispose();
                    // Rasterizes the stroked outline with no origin shift. ToBitmapGlyph then
                    // exposes the bitmap together with its Left/Top offsets.
                    strokedGlyph.ToBitmap(RenderMode.Normal, new FTVector26Dot6(0, 0), true);

                    BitmapGlyph outlineBitmap = strokedGlyph.ToBitmapGlyph();

                    IntPtr surface = ToSurface(outlineBitmap, color);
                    GlyphMetrics metrics = font.GetGlyphMetrics(ch, fontSize);
                    if (surface != IntPtr.Zero)
                    {
                        SDL.SDL_Rect dest = new SDL.SDL_Rect
                        {
                            x = Calc.Floor(x + outlineBitmap.Left),
                            y = Calc.Floor(y - outlineBitmap.Top)
                        };

                        if (kerning && codePoints.Prev > 0)
                        {
                            dest.x += (int)font.GetKerningValue(codePoints.Prev, ch, unitScalar);
                        }

                        SDL.SDL_SetSurfaceBlendMode(surface, SDL.SDL_BlendMode.SDL_BLENDMODE_BLEND);
                        SDL.SDL_BlitSurface(surface, IntPtr.Zero, this.surface, ref dest);
                        SDL.SDL_FreeSurface(surface);
                    }
                    // The bitmap glyph is disposed whether or not a surface was produced.
                    outlineBitmap.Dispose();

                    x += metrics.AdvanceWidth;
                }
            }
            finally
            {
                codePoints.Dispose();
            }

            stroker.Dispose();
        }
        #endregion

        #region Internal functions
        /// <summary>
        /// Builds an 8-bit paletted SDL surface the size of the FreeType bitmap and copies the
        /// bitmap in row by row. It then assigns a palette in which coverage level becomes
        /// transparency in the requested colour. Only gray pixel mode is accepted. The result of
        /// INTERNAL_convertSurfaceFormat is returned, and callers free it with SDL_FreeSurface.
        /// </summary>
        internal unsafe IntPtr ToSurface(FTBitmap bmp, Color color)
        {
            if (bmp.PixelMode != PixelMode.Gray)
            {
                throw new NotSupportedException("Unsupported pixel mode for Freetype bitmap '" + bmp.PixelMode + "' in CanvasContext");
            }
            if (bmp.Width == 0 || bmp.Rows == 0)
            {
                return IntPtr.Zero;
            }

            IntPtr srcSurface = SDL.SDL_CreateRGBSurface(0, bmp.Width, bmp.Rows, 8, 0, 0, 0, 0);
            SDL.SDL_Surface* src = (SDL.SDL_Surface*)srcSurface;

            // Each row copies the smaller of the surface pitch and the absolute FreeType pitch, so
            // neither row buffer is overrun. For example, with a FreeType pitch of 10 and a
            // surface pitch of 12, 10 bytes are copied per row.
            int pitch = Math.Min(src->pitch, Math.Abs(bmp.Pitch));
            for (int i = 0; i < bmp.Rows; ++i)
            {
                byte* srcPtr = (byte*)bmp.Buffer + i * bmp.Pitch;
                byte* dstPtr = (byte*)src->pixels + i * src->pitch;
                var limit = dstPtr + pitch;

                while (dstPtr != limit)
                {
                    *dstPtr++ = *srcPtr++;
                }

                // The palette is assigned inside the row loop. White and black reuse cached
                // tables; any other colour builds a new 256-entry array on each pass.
                var pal = (SDL.SDL_PixelFormat*)src->format;
                SDL.SDL_Color[] palette = GetGlyphColors(color);
                SDL.SDL_SetPaletteColors(pal->palette, palette, 0, 256);
            }

            return SDLBitmap.INTERNAL_convertSurfaceFormat(srcSurface);
        }

        /// <summary>
        /// Same copy and palette steps as the FTBitmap overload, applied to the bitmap held by a
        /// stroked glyph.
        /// </summary>
        internal unsafe IntPtr ToSurface(BitmapGlyph glyph, Color color)
        {
            FTBitmap bmp = glyph.Bitmap;

            if (bmp.PixelMode != PixelMode.Gray)
            {
                throw new NotSupportedException("Unsupported pixel mode for Freetype bitmap '" + bmp.PixelMode + "' in CanvasContext");
            }

            IntPtr srcSurface = SDL.SDL_CreateRGBSurface(0, bmp.Width, bmp.Rows, 8, 0, 0, 0, 0);
            SDL.SDL_Surface* src = (SDL.SDL_Surface*)srcSurface;

            int pitch = Math.Min(src->pitch, Math.Abs(bmp.Pitch));
            for (int i = 0; i < bmp.Rows; ++i)
            {
                byte* srcPtr = (byte*)bmp.Buffer + i * bmp.Pitch;
                byte* dstPtr = (byte*)src->pixels + i * src->pitch;
                var limit = dstPtr + pitch;

                while (dstPtr != limit)
                {
                    *dstPtr++ = *srcPtr++;
                }

                var pal = (SDL.SDL_PixelFormat*)src->format;
                SDL.SDL_Color[] palette = GetGlyphColors(color);
                SDL.SDL_SetPaletteColors(pal->palette, palette, 0, 256);
            }

            return SDLBitmap.INTERNAL_convertSurfaceFormat(srcSurface);
        }

        /// <summary>
        /// Precomputed palettes for the two common colours. force is passed so that building them
        /// does not read these same fields while they are still being initialized.
        /// </summary>
        static SDL.SDL_Color[] whiteGlyphColors = GetGlyphColors(Color.White, true);
        static SDL.SDL_Color[] blackGlyphColors = GetGlyphColors(Color.Black, true);

        /// <summary>
        /// Builds a 256-entry palette. Every entry has the same RGB, and entry i gets alpha i times
        /// the colour's alpha fraction. For a colour alpha of 128, entry 200 gets (byte)(200*0.502)
        /// = 100.
        /// </summary>
        static SDL.SDL_Color[] GetGlyphColors(Color color, bool force = false)
        {
            if (!force)
            {
                if (color == Color.White || color == Color.Black)
                {
                    return color == Color.White ? whiteGlyphColors : blackGlyphColors;
                }
            }

            double alpha = color.A / 255d;
            // The colour is treated as premultiplied. Alpha is read first, then Unmultiply
            // produces the RGB that every entry shares.
            color = ColorHelper.Unmultiply(color);
            SDL.SDL_Color[] palette = new SDL.SDL_Color[256];

            for (int i = 0; i < 256; ++i)
            {
                palette[i] = new SDL.SDL_Color
                {
                    a = (byte)(i * alpha),
                    r = color.R,
                    g = color.G,
                    b = color.B
                };
            }

            return palette;
        }
        #endregion

        #region IDisposable
        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is released here; the flag only makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
        }

        ~CanvasContext()
        {
            Dispose(false);
        }
        #endregion
    }
}
