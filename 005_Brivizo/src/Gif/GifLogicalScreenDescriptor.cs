namespace Brivizo.Gif
{
    /// <summary>
    /// The size of the whole animation and whether a global color table follows.
    /// </summary>
    internal struct GifLogicalScreenDescriptor
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool HasGlobalColorTable { get; private set; }
        /// <summary>
        /// The size field as stored: the table has <see cref="GifHelper.EntriesFromColorTableSize"/> entries.
        /// </summary>
        public int GlobalColorTableSize { get; private set; }

        /// <summary>
        /// Reads the descriptor that follows the header. The background color index and the pixel
        /// aspect ratio are read past.
        /// </summary>
        public GifLogicalScreenDescriptor(IBinaryReader reader)
            : this()
        {
            Width  = reader.ReadUInt16(Endian.Little);
            Height = reader.ReadUInt16(Endian.Little);
            var packed = reader.ReadByte();
            HasGlobalColorTable = (packed & 0x80) != 0;
            GlobalColorTableSize = packed & 0x07;
            reader.ReadByte();
            reader.ReadByte();
        }
    }
}
