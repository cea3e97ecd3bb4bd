namespace System
{
    /// <summary>
    /// Selects the style and options used when escaping strings.
    /// </summary>
    [Flags]
    public enum StringEscapeStyle
    {
        /// <summary>
        /// Escape using .NET rules.
        /// </summary>
        DotNet = 0,

        /// <summary>
        /// Escape using Javascript rules.
        /// </summary>
        Javascript = 1,

        /// <summary>
        /// Escape using JSON rules.
        /// </summary>
        Json = 2,

        /// <summary>
        /// Also escape single quotes.
        /// </summary>
        EscapeSingleQuote = 128,

        /// <summary>
        /// Also escape question marks.
        /// </summary>
        EscapeQuestionMark = 256,

        /// <summary>
        /// Also escape forward slashes.
        /// </summary>
        EscapeForwardSlash = 512
    }
}
