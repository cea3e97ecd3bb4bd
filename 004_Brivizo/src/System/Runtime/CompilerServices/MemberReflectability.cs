using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Members can be made reflectable either
    /// by DefaultMemberReflectability or by selectively
    /// applying <see cref="ReflectableAttribute"/>.
    /// </summary>
    public enum MemberReflectability
    {
        /// <summary>
        /// No members.
        /// </summary>
        None = 0,

        /// <summary>
        /// Public and protected members.
        /// </summary>
        PublicAndProtected = 1,

        /// <summary>
        /// All members except private ones.
        /// </summary>
        NonPrivate = 2,

        Public = 4,
        Instance = 8,
        NonPublic = 16,
        Constructors = 32,
        Fields = 64,
        Methods = 128,
        Events = 256,
        Properties = 512,
        Static = 1024,
        Methods2 = 1536,
        Properties2 = 2048,
        Events2 = 4096,
        Inherited = 8192,  // Enable to have Type.GetMembers() fetch inherited members.
        /// <summary>
        /// 16380 is every bit from 4 through 8192 set (16384 − 4). It therefore includes Inherited
        /// and covers the bits of Methods2.
        /// </summary>
        All = 16380,
        // Spellings used by other callers for the same sets.
        Allow = All,
        Visible = PublicAndProtected,
        Internal = NonPrivate,
        /// <summary>
        /// Only members marked with <see cref="ReflectableAttribute"/>.
        /// </summary>
        Explicit = 16384,
        /// <summary>
        /// Declared public properties and members marked with <see cref="ReflectableAttribute"/>.
        /// </summary>
        NoneAndAttributedPropertiesPlusSpecific = 32768
    }
}
