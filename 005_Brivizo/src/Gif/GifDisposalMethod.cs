namespace Brivizo.Gif
{
    /// <summary>
    /// What becomes of a frame before the next one is drawn, as the graphic control extension
    /// stores it. The value 2 restores the background and is kept as a number; a frame without
    /// the extension gets 65535.
    /// </summary>
    public enum GifDisposalMethod
    {
        /// <summary>
        /// No disposal specified.
        /// </summary>
        DontCare        = 0,
        /// <summary>
        /// The frame stays in place and the next one is drawn over it.
        /// </summary>
        DoNotDispose    = 1,
        /// <summary>
        /// The picture returns to what it was before the frame.
        /// </summary>
        RestorePrevious = 3
    }
}
