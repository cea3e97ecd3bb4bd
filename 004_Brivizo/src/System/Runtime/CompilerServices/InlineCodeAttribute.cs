using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{

    /// <summary>
    /// For overloaded methods, place an attribute on the primary method (the one that performs
    /// the actual operation, with no defaults).
    /// </summary>
    /// <example>
    /// // Produce a call to Console_LogString instead of MyClass.Log.
    /// public class MyClass
    /// {
    ///     [InlineCode("{@stringToLog} + String.fromCharCode(10)")]
    ///     public static string LogString(string stringToLog)
    ///     {
    ///         return stringToLog + "\n";
    ///     }
    /// 
    ///     [InlineCode("Console_LogString({parameter})", GeneratedMethodName="Console_LogString")]
    ///     public static void Log(string parameter)
    ///     {
    ///         Console.write(LogString(parameter));
    ///     }
    /// }
    /// </example>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class InlineCodeAttribute : Attribute
    {
        /// <summary>
        /// Braces in the code name parameters of the target, as {time} and {scalar} do on
        /// TimeSpanExtensions.Multiply. One per method or constructor, and Inherited = true carries
        /// it to overrides.
        /// </summary>
        public InlineCodeAttribute(string code)
        {
            // No check is made here, so null or empty text is stored as is.
            this.Code = code;
        }

        /// <summary>
        /// Inline script or expanded form of script blocks that replaces a method call.
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Use this method to customize the name of the method, property or field to which the attribute is attached. For internal use only.
        /// </summary>
        public string GeneratedMethodName { get; set; }

        /// <summary>
        /// Use this method to sy an alternate Inline code for non classic mode.  This is only valid on methods that are marked nonvirtual.
        /// </summary>
        public string NonVirtualCode { get; set; }

        /// <summary>
        /// Use this method to sy an alternate Inline code for non-expanded form.
        /// </summary>
        public string NonExpandedFormCode { get; set; }
    }
}
