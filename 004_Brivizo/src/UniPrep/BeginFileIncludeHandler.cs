using System.Text;

namespace UniPrep
{
    /// <summary>
    /// Called when the preprocessor begins including a file.
    /// </summary>
    public delegate void BeginFileIncludeHandler(StringBuilder str, CompileArgs args, int currentLine, int prevFile);
}
