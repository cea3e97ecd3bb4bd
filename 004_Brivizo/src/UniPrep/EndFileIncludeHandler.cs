using System.Text;

namespace UniPrep
{
    /// <summary>
    /// Called when the preprocessor finishes including a file.
    /// </summary>
    public delegate void EndFileIncludeHandler(StringBuilder str, CompileArgs args, int currentLine);
}
