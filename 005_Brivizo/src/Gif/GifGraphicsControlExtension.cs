namespace Brivizo.Gif
{
    /// <summary>
    /// The timing, disposal and transparency of the frame that follows it.
    /// </summary>
    internal class GifGraphicsControlExtension
    {
        public GifDisposalMethod DisposalMethod { get; private set; }
        /// <summary>
        /// In hundredths of a second.
        /// </summary>
        public int Delay { get; private set; }
        public bool Transparency { get; private set; }
        /// <summary>
        /// The color index that is not drawn, when <see cref="Transparency"/> is set.
        /// </summary>
        public int TransparentColor { get; private set; }

        /// <summary>
        /// Reads the extension after its label (0xF9), up to and including its block terminator.
        /// </summary>
        public GifGraphicsControlExtension(IBinaryReader reader)
        {
            var size = reader.ReadByte();
            if(size < 4) {
                throw new GifFormatException("The graphic control extension holds " + size + " bytes instead of 4.");
            }
            var packed = reader.ReadByte();
            DisposalMethod = (GifDisposalMethod)((packed >> 2) & 0x07);
            Transparency = (packed & 0x01) != 0;
            Delay = reader.ReadUInt16(Endian.Little);
            TransparentColor = reader.ReadByte();
            reader.ReadData(size - 4);
            GifHelper.SkipSubBlocks(reader);
        }
    }
}
