/*
 * Builds one screen-sized frame image. It first copies in the earlier frame chosen by the previous
 * frame's disposal setting, then writes this frame's palette-indexed pixels into its own
 * sub-rectangle. Interlaced data is reordered into top-to-bottom rows first. The palette is
 * channel-swapped when the canvas stores BGRA, so the write loop stays the same for both layouts.
 */
using System;
using System.Collections.Generic;

namespace Brivizo.Gif
{
    public class GifFrame : IDisposable
    {
        public Canvas Image { get; protected set; }
        public GifDisposalMethod Disposal { get; set; }
        public int Delay { get; set; }
        public bool Transparency { get; set; }

        internal unsafe GifFrame(
            GifImageDescriptor imgDesc,
            GifColorTable colorTable, 
            GifGraphicsControlExtension gfxExtension, 
            BinaryData pixels,
            GifLogicalScreenDescriptor screen,
            List<GifFrame> frames)
        {
            if(imgDesc.Interlaced) {
                pixels = Deinterlace(pixels, imgDesc.Width, imgDesc.Height);
            }

            Image = new Canvas(screen.Width, screen.Height);

            // Without a graphics control extension the frame gets a fixed fallback disposal value,
            // zero delay and no transparency.
            Disposal = (GifDisposalMethod)(gfxExtension != null ? ((int)gfxExtension.DisposalMethod) : 65535);
            Delay = gfxExtension != null ? gfxExtension.Delay : 0;
            Transparency = gfxExtension != null ? gfxExtension.Transparency : false;

            // For these disposal values the previous frame's full image becomes the background;
            // for RestorePrevious the frame two back is copied instead; any other value draws
            // nothing before this frame's pixels.
            if(frames.Count > 0) {
                var prev = frames[frames.Count - 1];
                if((prev.Disposal == GifDisposalMethod.DontCare || prev.Disposal == 0) ||
                    prev.Disposal == GifDisposalMethod.DoNotDispose) {
                    using(var ctx = Image.CreateContext()) {
                        ctx.Draw(prev.Image, PointF.Zero);
                    }
                } else if(prev.Disposal == GifDisposalMethod.RestorePrevious && frames.Count > 1) {
                    using(var ctx = Image.CreateContext()) {
                        ctx.Draw(frames[frames.Count - 2].Image, PointF.Zero);
                    }
                }
            }

            var imagePixelData = Image.GetPixelData();
            var destPixelData = (byte[])((Collections.TypedArray)imagePixelData.ToByteArray()).UnderlyingObject;
            var src = ((IBinaryDataDotNet)pixels).Data;
            // A value of -1 can never equal a byte index, so with no transparency every pixel in
            // the rectangle is written; a transparent index leaves the background showing.
            int transparentColor = (gfxExtension != null && gfxExtension.Transparency) ? gfxExtension.TransparentColor : -1;
            int xMax = imgDesc.Left + imgDesc.Width;
            int yMax = imgDesc.Top + imgDesc.Height;

            var palette = new Color[colorTable != null ? colorTable.Entries.Length : 0];
            for(int i = 0; i < palette.Length; i++) {
                palette[i] = colorTable.Entries[i];
            }

            // convert all RGBA color table entries to BGRA on the fly if needed
            if(CanvasPixelData.InternalLayout == CanvasPixelDataInternalLayout.BGRA) {
                // After the swap, writing the R, G, B, A fields in order puts the original blue
                // byte first, so the bytes land as B, G, R, A in memory.
                for(int i = 0; i < palette.Length; i++) {
                    var entry = palette[i];
                    var br = entry.B;
                    var g  = entry.G;
                    var r  = entry.R;
                    var a  = entry.A;
                    palette[i] = new Color(br, g, r, a);
                }
            }

            // The frame rectangle is clipped to the screen, so negative offsets and any area
            // beyond the screen edges are skipped.
            int xStart = Math.Max(imgDesc.Left, 0);
            int yStart = Math.Max(imgDesc.Top, 0);
            int xEnd = Math.Min(xMax, screen.Width);
            int yEnd = Math.Min(yMax, screen.Height);
            long srcLength = src.Length;

            fixed(byte* destPinned = destPixelData, srcPinned = src) {
                int dstStride = imagePixelData.Stride;
                long dstLength = destPixelData.Length;

                // for interlaced frames, rows have already been deinterlaced so we have to read each line in sequence
                for(int y = yStart; y < yEnd; y++) {
                    // Source rows are relative to the frame. For a frame at Left 10, Top 5, Width
                    // 20, screen pixel (12, 7) reads source index (7 - 5) * 20 + (12 - 10) = 42
                    // and writes at destination offset 7 * stride + 12 * 4.
                    long srcRow = (long)(y - imgDesc.Top) * imgDesc.Width;
                    long dstRow = (long)y * dstStride;
                    for(int x = xStart; x < xEnd; x++) {
                        long srcIndex = srcRow + (x - imgDesc.Left);
                        long dstIndex = dstRow + (long)x * 4;
                        // Ends the current row when the source data runs short or the write would
                        // pass the end of the buffer.
                        if(srcIndex >= srcLength || dstIndex + 4 > dstLength) {
                            break;
                        }
                        var srcb = srcPinned[srcIndex];
                        if(srcb != transparentColor) {
                            var srcColor = palette[srcb];
                            var dstPtr = destPinned + dstIndex;
                            *dstPtr++ = srcColor.R;
                            *dstPtr++ = srcColor.G;
                            *dstPtr++ = srcColor.B;
                            *dstPtr++ = srcColor.A;
                        }
                    }
                }
                imagePixelData.SetPixelData(Image);
            }
        }

        private const int GifInterlacePassCount = 4;
        /// <summary>
        /// Each pass has a first row and a step between rows: pass one takes rows 0, 8, 16, pass
        /// two rows 4, 12, pass three rows 2, 6, 10, and pass four every odd row.
        /// </summary>
        private static readonly int[] PassInitialValues   = new[] {0, 4, 2, 1};
        private static readonly int[] PassSkipValues      = new[] {8, 8, 4, 2};

        /// <summary>
        /// Input rows are stored pass by pass: offset walks them in sequence while i places each
        /// one in its real row, so for height 5 the input rows land on rows 0, 4, 2, 1, 3.
        /// </summary>
        private BinaryData Deinterlace(BinaryData interlaced, int width, int height)
        {
            var output = new BinaryData(interlaced.Length);

            for(int pass = 0, offset = 0; pass < GifInterlacePassCount; pass++) {
                var i = PassInitialValues[pass];
                var shift = PassSkipValues[pass];

                while(i < height) {
                    BinaryData.BlockCopy(interlaced, offset, output, i * width, width);
                    i += shift;
                    offset += width;
                }
            }

            return output;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private bool disposed = false;
        /// <summary>
        /// Repeated calls do nothing, and the canvas is disposed only on the explicit path, never
        /// from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposed) {
                return;
            }
            if(disposing) {
                Image.Dispose();
            }
            disposed = true;
        }

        ~GifFrame()
        {
            Dispose(false);
        }

        private TimeSpan? duration = null;
        public TimeSpan Duration
        {
            get
            {
                if(duration.HasValue) {
                    return duration.Value;
                }
                // Delay counts hundredths of a second, so a Delay of 10 gives 0.1 s, or 1,000,000
                // ticks; the result is cached, and later Delay changes are not reflected.
                duration = TimeSpan.FromTicks((long)Calc.Truncate((Delay/100.0)*TimeSpan.TicksPerSecond));
                return duration.Value;
            }
        }
    }
}
