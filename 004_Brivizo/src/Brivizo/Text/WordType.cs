namespace Brivizo.Text
{
    /// <summary>
    /// Represents a type of word in the word wrapping class.
    /// </summary>
    public enum WordType
    {
        /// <summary>
        /// A newline or multiline.
        /// </summary>
        Newline = 0,

        /// <summary>
        /// One or more whitespace characters.
        /// </summary>
        Whitespace = 1,

        /// <summary>
        /// A single word.
        /// </summary>
        Word
    }
}
