namespace Brivizo.Gif
{
    /// <summary>
    /// A comment in the file. It is read past.
    /// </summary>
    internal class GifCommentExtension
    {
        /// <summary>
        /// Reads the extension after its label (0xFE), up to and including its block terminator.
        /// </summary>
        public GifCommentExtension(IBinaryReader reader)
        {
            GifHelper.SkipSubBlocks(reader);
        }
    }
}
