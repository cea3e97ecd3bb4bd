/*
 * Defines two enumerations: element kinds for typed arrays, and bit flags for value categories
 * that can be combined with bitwise operations.
 */
namespace Brivizo
{
    using System;

    public enum JArrayType
    {
        /// <summary>
        /// -1 keeps the non-array case apart from the element kinds, which start at zero.
        /// </summary>
        NotAnArray = -1,
        Any = 0,
        Int8 = 1,
        UInt8 = 2,
        Int16 = 3,
        Int32 = 4,
        Int64 = 5,
        Float32 = 6,
        Float64 = 7
    }

    [Flags]
    public enum JsonType
    {
        Byte = 0x1,
        SByte = 0x2,
        Short = 0x4,
        UShort = 0x8,
        Int = 0x10,
        UInt = 0x20,
        Long = 0x40,
        ULong = 0x80,
        Float = 0x100,
        Double = 0x200,
        Bool = 0x400,
        String = 0x800,
        Object = 0x1000,
        Array = 0x2000,
        Null = 0x4000,
        Value = 0x8000,
        TypedArray = 0x10000,
        UInt8Array = 0x20000,
        Int16Array = 0x40000,
        Int32Array = 0x80000,

        [Obsolete("Always returns false")]
        Int64Array = 0x100000,
        Float32Array = 0x200000,
        Float64Array = 0x400000,
        Undefined = 0x800000,
        Falsy = 0x1000000,
        Truthy = 0x2000000,
        /// <summary>
        /// Equals Null (0x4000) OR Undefined (0x800000), so a bitwise test against it matches
        /// either flag.
        /// </summary>
        NullOrUndefined = 0x804000,
        /// <summary>
        /// Has the same value as Double (0x200), so Number and Double cannot be told apart.
        /// </summary>
        Number = 0x200
    }
}
