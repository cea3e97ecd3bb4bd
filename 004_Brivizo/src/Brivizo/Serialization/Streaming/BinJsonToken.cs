namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Represents a token type in the BinJson format.
    /// </summary>
    public enum BinJsonToken : byte
    {
        /// <summary>
        /// '{' symbol.
        /// </summary>
        ObjectOpen = (byte)'{',

        /// <summary>
        /// '}' symbol.
        /// </summary>
        ObjectClose = (byte)'}',

        /// <summary>
        /// '[' symbol.
        /// </summary>
        ArrayOpen = (byte)'[',

        /// <summary>
        /// ']' symbol.
        /// </summary>
        ArrayClose = (byte)']',

        /// <summary>
        /// 8-bit Size String. A string with a one byte length (256 bytes maximum).
        /// </summary>
        String8 = (byte)'$',

        /// <summary>
        /// 16-bit Size String. A string with a two byte length (65,535 bytes maximum).
        /// </summary>
        String16 = (byte)'S',

        /// <summary>
        /// 32-bit Size String. A string with a 4 byte length (4,294,967,295 bytes maximum).
        /// </summary>
        String32 = (byte)'s',

        /// <summary>
        /// A boolean false token.
        /// </summary>
        False = (byte)'0',

        /// <summary>
        /// A boolean true token.
        /// </summary>
        True = (byte)'1',

        /// <summary>
        /// 64-bit double precision floating point number (double, 8 bytes) token.
        /// </summary>
        Double = (byte)'N',

        /// <summary>
        /// 32-bit single precision floating point number (float, 4 bytes) token.
        /// </summary>
        Single = (byte)'F',

        /// <summary>
        /// Unsigned 8-bit integer token.
        /// </summary>
        UInt8 = (byte)'B',

        /// <summary>
        /// Signed 8-bit integer token.
        /// </summary>
        Int8 = (byte)'b',

        /// <summary>
        /// Unsigned 16-bit integer token.
        /// </summary>
        UInt16 = (byte)'W',

        /// <summary>
        /// Signed 16-bit integer token.
        /// </summary>
        Int16 = (byte)'w',

        /// <summary>
        /// Unsigned 32-bit integer token.
        /// </summary>
        UInt32 = (byte)'I',

        /// <summary>
        /// Signed 32-bit integer token.
        /// </summary>
        Int32 = (byte)'i',

        /// <summary>
        /// Variable length integer token. Encoding format is 0xc0 like Key32 (in reverse), 
        /// but no fixed width.
        /// </summary>
        Integer = (byte)'%',

        /// <summary>
        /// Mini-Integer value, 1-9, 51-57, ASCII values.
        /// </summary>
        SmallInteger = (byte)'!',

        /// <summary>
        /// 8-bit Key Size String. A string with a one byte length (256 bytes maximum).
        /// Typically used to initiate keys in an object table. The format is 0xa1-0xa2-0xa3.
        /// </summary>
        Key8 = (byte)'#',

        /// <summary>
        /// 16-bit Size String. A string with a two byte length (65,535 bytes maximum).
        /// Typically used to initiate keys in an object table. The format is 0xb1-0xb2-0xb3.
        /// </summary>
        Key16 = (byte)'K',

        /// <summary>
        /// 32-bit Key Size String. A string with a 4 byte length (4,294,967,295 bytes maximum).
        /// Typically used to initiate keys in an object table. The format is 0xc1-0xc2-0xc3.
        /// </summary>
        Key32 = (byte)'k',

        /// <summary>
        /// A null value token.
        /// </summary>
        Null = (byte)'V',

        /// <summary>
        /// A typed array with 2 byte length followed by another token for the data type,
        /// leading to packed arrays for fast processing in some cases (ex. Float[] numbers).
        /// Essentially $Class where the $ character is replaced by &lt;.
        /// </summary>
        TypedArrayOpen = (byte)'<',

        /// <summary>
        /// Header token for binary stream format, always 'H' character with no trailing null.
        /// </summary>
        Header = (byte)'H',

        /// <summary>
        /// A no-op token (mostly used for GC). Always'*' (0x2a (42)) token.
        /// </summary>
        Noop = (byte)'*'
    }
}
