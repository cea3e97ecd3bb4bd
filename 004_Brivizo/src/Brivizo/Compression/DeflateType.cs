namespace Brivizo.Compression
{
    /// <summary>
    /// Selects a level of compression when using DEFLATE.
    /// </summary>
    public enum DeflateType
    {
        /// <summary>
        /// Use raw deflate compression without headers.
        /// </summary>
        RawDeflate,

        /// <summary>
        /// Use zlib deflate compression with headers.
        /// </summary>
        Zlib
    }
}
