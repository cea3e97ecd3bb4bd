namespace Brivizo.Gif
{
    /// <summary>
    /// Text to render over the image. It is read past; frames show only images.
    /// </summary>
    internal class GifPlainTextExtension
    {
        /// <summary>
        /// Reads the extension after its label (0x01), up to and including its block terminator.
        /// </summary>
        public GifPlainTextExtension(IBinaryReader reader)
        {
            reader.ReadData(reader.ReadByte());
            GifHelper.SkipSubBlocks(reader);
        }
    }
}
