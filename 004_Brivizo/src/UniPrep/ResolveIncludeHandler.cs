namespace UniPrep
{
    /// <summary>
    /// Resolves the source of an include directive.
    /// </summary>
    public delegate string ResolveIncludeHandler(CompileArgs args, string source);
}
