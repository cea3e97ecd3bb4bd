using System;
using System.IO;
using System.CodeDom;
using CSharp = System.CodeDom.Compiler;
using Brivizo.SafeMarshal;
using Brivizo.Text;
using Brivizo.Serialization;

namespace Brivizo.Gui.FlowLang
{
    /// <summary>
    /// Contains all state of the FlowLang compiler.
    /// </summary>
    public class FlowCompilerState
    {
        /// <summary>
        /// The script being compiled.
        /// </summary>
        public FlowScript Script;

        /// <summary>
        /// Current line indentation in spaces.
        /// </summary>
        public int Indentation = 0;

        /// <summary>
        /// Spaces per indentation.
        /// </summary>
        public int TabSize = 4;

        /// <summary>
        /// Whether or not to validate that widget types exist and have the correct base type.
        /// </summary>
        public bool ValidateWidgetTypes = true;

        /// <summary>
        /// Type of the context variable for the code being compiled, e.g. what that variable is cast to.
        /// </summary>
        public string ContextType;

        /// <summary>
        /// The final output for the code.
        /// </summary>
        public TextWriter Writer;

        public FlowCompilerState(string contextType)
        {
            ContextType = contextType;
        }
        
        public void WriteLine(string format)
        {
            // The indent is always made of spaces, Indentation of them, ahead of the text.
            Writer.WriteLine(new string(' ', Indentation) + format);
        }
        
        /// <summary>
        /// The format string and arguments are handled by string.Format, so literal braces in
        /// format must be doubled.
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            Writer.WriteLine((new string(' ', Indentation)) + string.Format(format, args));
        }

        public void Indent()
        {
            Indentation += TabSize;
        }

        public void Deindent()
        {
            // This is clamped at zero, so an extra Deindent cannot make the indentation negative.
            Indentation = Math.Max(0, Indentation - TabSize);
        }
    }
}
