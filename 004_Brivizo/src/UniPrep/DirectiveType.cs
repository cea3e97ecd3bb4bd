namespace UniPrep
{
    /// <summary>
    /// Represents the type of a preprocessor directive.
    /// </summary>
    public enum DirectiveType
    {
        /// <summary>
        /// Text is plain source between directives and is the zero default.
        /// </summary>
        Text = 0,
        If = 1,
        Else = 2,
        ElseIf = 3,
        EndIf = 4,
        Include = 5,
        IncludeRaw = 6,
        Define = 7,
        DefineBlank = 8,
        Undef = 9,
        Comment = 10,
        Tool = 11,
        EndTool = 12,
        /// <summary>
        /// EndOfFile marks the end of the input rather than a written directive.
        /// </summary>
        EndOfFile = 13
    }
}
