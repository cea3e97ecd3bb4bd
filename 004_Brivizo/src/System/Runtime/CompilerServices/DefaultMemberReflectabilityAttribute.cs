using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{


    #region reflection class attribute annotations
    /// <summary>
    /// Apply to an assembly, type, struct or interface to select which default member types are
    /// to be runtime enumerated. These enumerated members are remapped within this
    /// scope.
    /// </summary>
    /// <example>
    /// // Remove all members from Point except for its one property, CrazyExtraProperty.
    /// 
    /// [DefaultMemberReflectability(MemberReflectability.None)]
    /// public struct Point
    /// {
    ///     [Reflectable]
    ///     public int CrazyExtraProperty {get;set;}
    ///     // Not reflectable:
    ///     public int X {get;set;}
    ///     public int Y {get;set;}
    /// }
    /// </example>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
    public sealed class DefaultMemberReflectabilityAttribute : Attribute
    {
        /// <summary>
        /// Stored as given, with no check on which flags are combined.
        /// </summary>
        public DefaultMemberReflectabilityAttribute(MemberReflectability defaultReflectability)
        {
            this.DefaultReflectability = defaultReflectability;
        }

        /// <summary>
        /// Public and protected members, the same members a type without the attribute offers.
        /// </summary>
        public DefaultMemberReflectabilityAttribute()
            : this(MemberReflectability.PublicAndProtected)
        {
        }

        /// <summary>
        /// Read-only after construction. Inherited = true with AllowMultiple = false lets a derived
        /// class see its base class setting unless it applies its own.
        /// </summary>
        public MemberReflectability DefaultReflectability { get; private set; }
    }
    #endregion

}
