using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{

    /// <summary>
    /// This attribute prevents an identifier from being mangled.  This attribute is to be applied to methods, properties and fields.
    /// </summary>
    /// <example>
    /// [PreserveName]
    /// int MyProperty { get; set; }
    /// </example>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event, Inherited = true, AllowMultiple = false)]
    public sealed class PreserveCaseAttribute : Attribute
    {
        /// <summary>
        /// Carries no data; only its presence matters. AllowMultiple is false, so a member takes it
        /// once.
        /// </summary>
        public PreserveCaseAttribute()
        {
        }
    }
}
