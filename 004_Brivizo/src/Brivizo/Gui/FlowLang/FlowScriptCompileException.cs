/*
 * Defines an exception type whose three constructors pass their arguments unchanged to the
 * matching base Exception constructors.
 */
using System;

namespace Brivizo.Gui.FlowLang
{
    public class FlowScriptCompileException : Exception
    {
        public FlowScriptCompileException()
            : base()
        {
        }

        public FlowScriptCompileException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception reachable through InnerException alongside the message.
        /// </summary>
        public FlowScriptCompileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
