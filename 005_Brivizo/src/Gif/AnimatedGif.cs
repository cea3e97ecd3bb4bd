/*
 * Parses a GIF byte stream into a list of fully composited frames, plus the screen size and loop
 * settings. FromBinary reads the header, the logical screen descriptor and an optional global
 * color table. It then loops over blocks until the trailer byte: extension blocks update pending
 * state, and each image descriptor becomes a GifFrame built on top of the frames already parsed.
 * The public constructors go through FromBinary and Copy, and disposing the object disposes every
 * frame it holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Brivizo.Reflection;

namespace Brivizo.Gif
{
    [LoadableFrom(FileType.Gif)]
    public class AnimatedGif : IDisposable, IFileResult
    {
        public List<GifFrame> Frames { get; protected set; }
        public int Width  { get; protected set; }
        public int Height { get; protected set; }
        public bool Loops { get; protected set; }
        public int RepeatCount { get; protected set; }

        public const byte TrailerByte = 0x3B;
        
        /// <summary>
        /// Parses the data into a temporary instance, then copies its fields over through the copy
        /// constructor.
        /// </summary>
        [Reflectable]
        public AnimatedGif(BinaryData data) 
            : this(FromBinary(data)) {}

        [Reflectable]
        public AnimatedGif(AnimatedGif cloneSource)
            : this()
        {
            // Copy assigns the Frames reference, so the clone and the source share one list and
            // the same GifFrame objects.
            AnimatedGif.Copy(cloneSource, this);
        }

        protected AnimatedGif() {}

        public virtual GifInstance CreateInstance(Func<TimeSpan> time = null)
        {
            return new GifInstance(this, time);
        }

        internal static void Copy(AnimatedGif cloneSource, AnimatedGif cloneTarget)
        {
            cloneTarget.Frames = cloneSource.Frames;
            cloneTarget.Width  = cloneSource.Width;
            cloneTarget.Height = cloneSource.Height;
            cloneTarget.Loops  = cloneSource.Loops;
            cloneTarget.RepeatCount = cloneSource.RepeatCount;
        }

        internal AnimatedGif(GifLogicalScreenDescriptor screen, GifApplicationExtension appExtension, List<GifFrame> frames) 
        {
            Frames = frames;
            Width  = screen.Width;
            Height = screen.Height;

            // Loops is set only when an application extension was read; without one, Loops stays
            // false and RepeatCount stays zero.
            if(appExtension != null) {
                Loops = true;
                RepeatCount = appExtension.RepeatCount;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private bool disposed = false;
        /// <summary>
        /// The disposed flag turns repeated calls into no-ops, and frames are disposed only on the
        /// explicit Dispose path, never from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposed) {
                return;
            }

            if(disposing) {
                for(int i = 0; i < Frames.Count; i++) {
                    Frames[i].Dispose();
                }
            }

            disposed = true;
        }

        ~AnimatedGif()
        {
            Dispose(false);
        }

        #region IO

        public static AnimatedGif FromStream(Stream stream)
        {
            using(var reader = new BinDataStreamReader(stream, Endian.Little))
            {
                return FromBinary(reader);
            }
        }

        public static AnimatedGif FromBinary(BinaryData data)
        {
            using(var reader = new BinDataStreamReader(new BinaryStream(data), Endian.Little))
            {
                return FromBinary(reader);
            }
        }

        /// <summary>
        /// The reader must sit at the start of the GIF header and is read forward only, in file
        /// order, up to and including the trailer byte.
        /// </summary>
        public static AnimatedGif FromBinary(IBinaryReader reader)
        {
            GifGraphicsControlExtension gfxControl = null;
            var screen = default(GifLogicalScreenDescriptor);
            GifApplicationExtension appExtension = null;
            var frames = new List<GifFrame>();

            var gifHeader = new GifHeader(reader);
            screen = new GifLogicalScreenDescriptor(reader);

            // Without a global table this stays null until the first local table is read, which
            // then also serves later frames that have no table of their own.
            GifColorTable colorTable = null;
            if(screen.HasGlobalColorTable) {
                colorTable = new GifColorTable(
                                 reader, 
                                 GifHelper.EntriesFromColorTableSize(screen.GlobalColorTableSize)
                             );
            }

            byte b;
            // Each block starts with one byte: an image separator, an extension introducer or the
            // trailer; any other byte is skipped and the next one is read.
            while((b = reader.ReadByte()) != TrailerByte) {
                switch(b) {
                case 0x2c:
                    var imgDesc = new GifImageDescriptor(reader);
                    GifColorTable localTable = null;
                    if(imgDesc.HasLocalColorTable) {
                        localTable = new GifColorTable(
                                         reader, 
                                         GifHelper.EntriesFromColorTableSize(imgDesc.LocalColorTableSize)
                                     );

                        if(colorTable == null) {
                            colorTable = localTable;
                        }
                    }

                    var pixels = GifLZW.Inflate(reader, imgDesc.Width, imgDesc.Height);
                    // A local table takes precedence, and the frame also receives the list of
                    // earlier frames so it can composite over them.
                    var frame = new GifFrame(imgDesc, localTable ?? colorTable, gfxControl, pixels, screen, frames);
                    frames.Add(frame);

                    // A graphics control extension applies only to the image that follows it, so
                    // it is cleared once that frame is built.
                    gfxControl = null;
                    break;
                case 0x21:
                    var type = (GifExtensionType)reader.ReadByte();
                    switch(type) {
                    // Plain text and comment blocks are read and discarded, so they have no effect
                    // on the result.
                    case GifExtensionType.PlainText:
                        new GifPlainTextExtension(reader);
                        break;
                    case GifExtensionType.Comment:
                        new GifCommentExtension(reader);
                        break;
                    case GifExtensionType.Application:
                        // If several application extensions appear, the last one read decides
                        // Loops and RepeatCount.
                        appExtension = new GifApplicationExtension(reader);
                        break;
                    case GifExtensionType.Graphics:
                        gfxControl = new GifGraphicsControlExtension(reader);
                        break;
                    }
                    break;
                }
            }
            return new AnimatedGif(screen, appExtension, frames);
        }

        #endregion

        private TimeSpan? duration = null;
        /// <summary>
        /// The sum of all frame durations is computed on first read and cached, so later changes to
        /// Frames are not reflected.
        /// </summary>
        public TimeSpan Duration
        {
            get {
                if(duration.HasValue) {
                    return duration.Value;
                }            
                var total = TimeSpan.Zero;
                for(int i = 0; i < Frames.Count; i++) {
                    total += Frames[i].Duration;
                }
                duration = total;
                return duration.Value;
            }
        }
    }
}
