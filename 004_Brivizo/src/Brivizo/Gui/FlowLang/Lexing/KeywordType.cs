namespace Brivizo.Gui.FlowLang.Lexing
{
    /// <summary>
    /// Represents a keyword within a stream.
    /// </summary>
    public enum KeywordType
    {
        /// <summary>
        /// An identifier.
        /// </summary>
        IDENT,

        /// <summary>
        /// flow keyword.
        /// </summary>
        FLOW,

        /// <summary>
        /// namespace keyword.
        /// </summary>
        NAMESPACE,

        /// <summary>
        /// actions keyword.
        /// </summary>
        ACTIONS,

        /// <summary>
        /// view keyword.
        /// </summary>
        VIEW,

        /// <summary>
        /// func keyword.
        /// </summary>
        FUNC,

        /// <summary>
        /// dialog keyword.
        /// </summary>
        DIALOG
    }
}
