namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Represents possible values in an Array Header element immediately following the
    /// BinJsonToken.TypedArrayOpen ($class) token. Includes both low and
    /// high (extended) level data type specifications.
    /// </summary>
    public enum BinJsonFixedArray : byte
    {
        // Low-level

        /// <summary>
        /// character, $ type, .Any is assumed for the type parameter.
        /// </summary>
        String = (byte)'$',

        /// <summary>
        /// bool / True / or false (low-level type), ? type.
        /// </summary>
        Bool = (byte)'?',

        /// <summary>
        /// [Network Double Precision (8 byte)], double type.
        /// </summary>
        Double = (byte)'N',

        /// <summary>
        /// [Network Single Precision (4 byte)], float type.
        /// </summary>
        Single = (byte)'F',

        /// <summary>
        /// 8-bit unsigned integer, byte type.
        /// </summary>
        UInt8 = (byte)'B',

        /// <summary>
        /// 8-bit signed integer, sbyte type.
        /// </summary>
        Int8 = (byte)'b',

        /// <summary>
        /// 16-bit unsigned integer, ushort type.
        /// </summary>
        UInt16 = (byte)'W',

        /// <summary>
        /// 16-bit signed integer, short type.
        /// </summary>
        Int16 = (byte)'w',

        /// <summary>
        /// 32-bit unsigned integer, uint type.
        /// </summary>
        UInt32 = (byte)'I',

        /// <summary>
        /// 32-bit signed integer, int type.
        /// </summary>
        Int32 = (byte)'i',

        // High-level / Extended

        /// <summary>
        /// '-' Any type token.
        /// </summary>
        Any = (byte)'-'
    }
}
