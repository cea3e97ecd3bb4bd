namespace Brivizo.Gif
{
    /// <summary>
    /// Where a frame's image lies on the logical screen, and how its pixels are stored.
    /// </summary>
    internal class GifImageDescriptor
    {
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// The rows come in the four passes of GIF interlacing, not top to bottom.
        /// </summary>
        public bool Interlaced { get; private set; }
        public bool HasLocalColorTable { get; private set; }
        /// <summary>
        /// The size field as stored: the table has <see cref="GifHelper.EntriesFromColorTableSize"/> entries.
        /// </summary>
        public int LocalColorTableSize { get; private set; }

        /// <summary>
        /// Reads the descriptor that follows an image separator (0x2C).
        /// </summary>
        public GifImageDescriptor(IBinaryReader reader)
        {
            Left   = reader.ReadUInt16(Endian.Little);
            Top    = reader.ReadUInt16(Endian.Little);
            Width  = reader.ReadUInt16(Endian.Little);
            Height = reader.ReadUInt16(Endian.Little);
            var packed = reader.ReadByte();
            HasLocalColorTable = (packed & 0x80) != 0;
            Interlaced = (packed & 0x40) != 0;
            LocalColorTableSize = packed & 0x07;
        }
    }
}
