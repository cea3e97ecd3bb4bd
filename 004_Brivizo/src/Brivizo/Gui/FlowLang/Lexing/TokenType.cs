namespace Brivizo.Gui.FlowLang.Lexing
{
    /// <summary>
    /// Represents the type of token.
    /// </summary>
    public enum TokenType
    {
        /// <summary>
        /// A left paranthesis token.
        /// </summary>
        LEFT_PAREN,

        /// <summary>
        /// A right paranthesis token.
        /// </summary>
        RIGHT_PAREN,

        /// <summary>
        /// A left brace token.
        /// </summary>
        LEFT_BRACE,

        /// <summary>
        /// A right brace token.
        /// </summary>
        RIGHT_BRACE,

        /// <summary>
        ///  A comma token.
        /// </summary>
        COMMA,

        /// <summary>
        /// A colon token.
        /// </summary>
        COLON,

        /// <summary>
        /// An identifier.
        /// </summary>
        WORD,

        /// <summary>
        /// A space, tabm, or newline token.
        /// </summary>
        WHITESPACE,

        /// <summary>
        /// An equals (=) token.
        /// </summary>
        EQUALS,

        /// <summary>
        /// A period (.) token.
        /// </summary>
        PERIOD,

        /// <summary>
        /// A new line token.
        /// </summary>
        LINEBREAK,
        NEWLINE = LINEBREAK,

        /// <summary>
        /// A string token.
        /// </summary>
        STRING,

        /// <summary>
        /// The end of file token.
        /// </summary>
        EOF
    }
}
