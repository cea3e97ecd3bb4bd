/*
 * Carries a list of compiler errors along with the combined error text, which becomes the
 * exception message. Each error is either copied from a CodeDom compiler error or built from plain
 * values. Each formats itself in a "file(line,column) : error number: text" style.
 */
using System;
using System.Collections.Generic;
using CSharp = System.CodeDom.Compiler;

namespace Brivizo.Gui
{
    public class GuiCompilationException : Exception
    {
        /// <summary>
        /// Held by reference as passed in. Errors yields its items one by one without handing out
        /// the list itself.
        /// </summary>
        private List<CompilerError> errors;

        public GuiCompilationException(string errorsText, List<CompilerError> errors)
            : base(errorsText)
        {
            this.errors = errors;
        }
        
        public IEnumerable<CompilerError> Errors
        { get { foreach(var error in errors) { yield return error; } } }

        public override string ToString()
        {
            return base.ToString();
        }

        public class CompilerError
        {
            public readonly int Column;
            public readonly string ErrorNumber;
            public readonly string ErrorText;
            public readonly string FileName;
            public readonly bool IsWarning;
            public readonly int Line;

            /// <summary>
            /// Copies every field from the CodeDom error, so the copy no longer depends on the
            /// source object.
            /// </summary>
            public CompilerError(CSharp.CompilerError source)
            {
                this.Column = source.Column;
                this.ErrorNumber = source.ErrorNumber;
                this.ErrorText = source.ErrorText;
                this.FileName = source.FileName;
                this.IsWarning = source.IsWarning;
                this.Line = source.Line;
            }

            /// <summary>
            /// FileName stays null and Line and Column stay 0, which makes ToString use the short
            /// form.
            /// </summary>
            public CompilerError(bool isWarning, string errorNumber, string errorText)
            {
                IsWarning = isWarning;
                ErrorNumber = errorNumber;
                ErrorText = errorText;
            }

            public CompilerError(bool isWarning, string errorNumber, string errorText,
                    string fileName, int line, int column)
                : this(isWarning, errorNumber, errorText)
            {
                FileName = fileName;
                Line = line;
                Column = column;
            }

            public override string ToString()
            {
                if(!string.IsNullOrEmpty(FileName))
                {
                    return string.Format("{0}({1},{2}) : {3} {4}: {5}",
                        FileName, Line.ToStringInvariant(), Column.ToStringInvariant(),
                        (IsWarning ? "warning" : "error"), ErrorNumber, ErrorText);
                }
                else
                {
                    return string.Format("{0} {1}: {2}",
                        (IsWarning ? "warning" : "error"), ErrorNumber, ErrorText);
                }
            }
        }
    }
}
