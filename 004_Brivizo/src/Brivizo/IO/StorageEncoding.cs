namespace Brivizo.IO
{
    /// <summary>
    /// Represents available encoding schemes for string data types processed by the local
    /// storage system.
    /// </summary>
    public enum StorageEncoding
    {
        /// <summary>
        /// No encoding is applied. Data is stored as is.
        /// ASCII ordinal (value &lt; 127) characters are not compressed, non-ASCII are stored as UTF8.
        /// </summary>
        None = 0,

        /// <summary>
        /// Applies LZ-String compression returning data as a C# string (UTF16 compatible).
        /// </summary>
        LZStringUTF16 = 1,

        /// <summary>
        /// Applies LZ-String compression returning data as a C# Base64 string.
        /// </summary>
        LZStringBase64 = 2,

        /// <summary>
        /// Applies LZ-String compression returning data as a C# Base64 URI string.
        /// </summary>
        LZStringBase64Uri = 3
    }
}
