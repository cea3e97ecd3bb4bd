namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Represents a token type, such as a open object token, close object token,
    /// colon, begin string token, end string token, etc.
    /// </summary>
    public enum JsonTokenType
    {
        /// <summary>
        /// A token indicating that the end of stream has been reached.
        /// </summary>
        EOF,

        /// <summary>
        /// A open object ({) token.
        /// </summary>
        ObjectOpen,

        /// <summary>
        /// A close object (}) token.
        /// </summary>
        ObjectClose,

        /// <summary>
        /// An open array ([) token.
        /// </summary>
        ArrayOpen,

        /// <summary>
        /// A close array (]) token.
        /// </summary>
        ArrayClose,

        /// <summary>
        /// A colon (:) token.
        /// </summary>
        Colon,

        /// <summary>
        /// A comma (,) token.
        /// </summary>
        Comma,

        /// <summary>
        /// A string value.
        /// </summary>
        String,

        /// <summary>
        /// A numeric value.
        /// </summary>
        Number,

        /// <summary>
        /// A boolean true value.
        /// </summary>
        True,

        /// <summary>
        /// A boolean false value.
        /// </summary>
        False,

        /// <summary>
        /// A null value.
        /// </summary>
        Null
    }
}
