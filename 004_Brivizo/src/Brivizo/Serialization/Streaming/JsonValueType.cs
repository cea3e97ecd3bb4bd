namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Represents a type of value that can be read from
    /// the input stream.
    /// </summary>
    public enum JsonValueType
    {
        /// <summary>
        /// An open object ({) token.
        /// </summary>
        ObjectOpen = (int)JsonTokenType.ObjectOpen,

        /// <summary>
        /// A close object (}) token.
        /// </summary>
        ObjectClose = (int)JsonTokenType.ObjectClose,

        /// <summary>
        /// An open array ([) token.
        /// </summary>
        ArrayOpen = (int)JsonTokenType.ArrayOpen,

        /// <summary>
        /// A close array (]) token.
        /// </summary>
        ArrayClose = (int)JsonTokenType.ArrayClose,

        /// <summary>
        /// A string value.
        /// </summary>
        String = (int)JsonTokenType.String,

        /// <summary>
        /// A numeric value.
        /// </summary>
        Number = (int)JsonTokenType.Number,

        /// <summary>
        /// A boolean true value.
        /// </summary>
        True = (int)JsonTokenType.True,

        /// <summary>
        /// A boolean false value.
        /// </summary>
        False = (int)JsonTokenType.False,

        /// <summary>
        /// A null value.
        /// </summary>
        Null = (int)JsonTokenType.Null
    }
}
