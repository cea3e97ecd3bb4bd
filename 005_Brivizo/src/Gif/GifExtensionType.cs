namespace Brivizo.Gif
{
    /// <summary>
    /// The label byte that follows an extension introducer (0x21).
    /// </summary>
    internal enum GifExtensionType : byte
    {
        PlainText   = 0x01,
        Graphics    = 0xF9,
        Comment     = 0xFE,
        Application = 0xFF
    }
}
