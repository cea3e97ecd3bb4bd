using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Apply to an assembly, class, struct or enum declaration to indicate that all members
    /// are to have their case preserved, i.e. are only to be referred to using identically
    /// cased identifiers in other scripts.
    /// </summary>
    /// <example>
    /// // Points have only three properties: X, Y and Z!
    /// 
    /// [Imported]
    /// [PreserveMemberCase]
    /// public struct Point
    /// {
    ///     public int X { get; set; }
    ///     public int Y { get; set; }
    ///     public int Z { get; set; } // Note: must still be K# identifier!
    /// }
    /// </example>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = true, AllowMultiple = false)]
    public sealed class PreserveMemberCaseAttribute : Attribute
    {
        /// <summary>
        /// Indicates that all members are preserved as is
        /// </summary>
        public PreserveMemberCaseAttribute()
        {
            // The parameterless form is the same as passing true.
            this.Preserve = true;
        }

        /// <summary>
        /// Passing false records an explicit opt-out. Inherited = true means derived classes see
        /// the base class value unless they apply their own.
        /// </summary>
        public PreserveMemberCaseAttribute(bool preserve)
        {
            this.Preserve = preserve;
        }

        /// <summary>
        /// Gets a value that indicates whether the script should be preserved as is
        /// </summary>
        public bool Preserve { get; private set; }
    }
}
