namespace Brivizo.Serialization
{
    // Based on http://ubjson.org/type-reference
    /// <summary>
    /// Represents a type of value in a Universal Binary JSON (UBJ) format.
    /// </summary>
    public enum UBJType : byte
    {
        /// <summary>
        /// Null value (no bytes).
        /// </summary>
        Null = (byte)'Z',

        /// <summary>
        /// No-op
        /// </summary>
        Noop = (byte)'N',

        /// <summary>
        /// True (no bytes)
        /// </summary>
        True = (byte)'T',

        /// <summary>
        /// False (no bytes)
        /// </summary>
        False = (byte)'F',

        /// <summary>
        /// Signed 8-bit Integer Value (1 byte)
        /// </summary>
        Int8 = (byte)'i',

        /// <summary>
        /// Unsigned 8-bit integer value (1 byte)
        /// </summary>
        UInt8 = (byte)'U',

        /// <summary>
        /// Signed 16-bit integer value (2 bytes)
        /// </summary>
        Int16 = (byte)'I',

        /// <summary>
        /// Signed 32-bit integer value (4 bytes)
        /// </summary>
        Int32 = (byte)'l',

        /// <summary>
        /// Signed 64-bit integer value (8 bytes)
        /// </summary>
        Int64 = (byte)'L',

        /// <summary>
        /// 32-bit float value (4 bytes)
        /// </summary>
        Float32 = (byte)'d',

        /// <summary>
        /// 64-bit float value (8 bytes)
        /// </summary>
        Float64 = (byte)'D',

        /// <summary>
        /// String containing a high precision number with any encoding.
        /// </summary>
        HighPrecision = (byte)'H',

        /// <summary>
        /// ASCII character
        /// </summary>
        Char = (byte)'C',

        /// <summary>
        /// String (length + UTF-8 encoded string)
        /// </summary>
        String = (byte)'S',

        /// <summary>
        /// '[' - General purpose array start token.
        /// </summary>
        ArrayOpen = (byte)'[',

        /// <summary>
        /// ']' - General purpose array end token.
        /// </summary>
        ArrayClose = (byte)']',

        /// <summary>
        /// '{' - General purpose object key/value table token open.
        /// </summary>
        ObjectOpen = (byte)'{',

        /// <summary>
        /// '}' - General purpose object key/value table token close.
        /// </summary>
        ObjectClose = (byte)'}',

        /// <summary>
        /// '$' - Marker used for strongly typed arrays.
        /// </summary>
        Type = (byte)'$',

        /// <summary>
        /// '#' - Marker used for sized arrays and objects.
        /// </summary>
        Count = (byte)'#'
    }
}
