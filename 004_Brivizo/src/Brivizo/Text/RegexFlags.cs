using System;
using System.Runtime.CompilerServices;

namespace Brivizo.Text
{
    /// <summary>
    /// Represents options that can be used when using a RegularExpression object.
    /// </summary>
    [Flags]
    [PreserveMemberCase]
    public enum RegexFlags
    {
        /// <summary>
        /// No options
        /// </summary>
        None = 0,

        /// <summary>
        /// Ignores upper and lower case when matching
        /// </summary>
        IgnoreCase = 1,

        /// <summary>
        /// Ignores newlines and treats the input as a single line
        /// </summary>
        Multiline = 2,

        /// <summary>
        /// Matches all possible strings instead of the first one
        /// </summary>
        Global = 4,

        /// <summary>
        /// Compiles the expression to code for faster matching
        /// </summary>
        Compiled = 8
    }
}
