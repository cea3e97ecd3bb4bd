namespace UniPrep
{
    /// <summary>
    /// Converts a source path into a relative path.
    /// </summary>
    public delegate string MakeRelativeHandler(CompileArgs args, string source);
}
