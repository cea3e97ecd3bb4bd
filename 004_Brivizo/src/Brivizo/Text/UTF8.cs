using System;

namespace Brivizo.Text
{
    public static class UTF8
    {
        private static System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding( false );

        /// <summary>
        /// The output is UTF-8 without a byte order mark; a null string throws.
        /// </summary>
        public static BinaryData ToBinaryData(string str)
        {
            return ToBinaryData( str, 0, str.Length );
        }

        public static BinaryData ToBinaryData(string str, int offset, int length)
        {
            // The whole-string case skips the Substring copy.
            if ( offset == 0 && length == str.Length )
                return new BinaryData( utf8.GetBytes( str ) );
            else
                return new BinaryData( utf8.GetBytes( str.Substring( offset, length ) ) );
        }

        /// <summary>
        /// Returns a UTF-8 encoded string from the data, has the option of stripping off the byte order mark (UTF-8 makes it unnecessary)
        /// </summary>
        public static string FromBinaryData(BinaryData data, bool stripByteOrderMark = true)
        {
            return FromBinaryData( data, 0, data.Length, stripByteOrderMark );
        }

        /// <summary>
        /// Starting from the given byte index (0 denotes the start, i.e. raw data), returns a UTF-8 encoded string from the data, has the option of stripping off the byte order mark (UTF-8 makes it unnecessary)
        /// </summary>
        public static string FromBinaryData(BinaryData data, int offset, int length, bool stripByteOrderMark = true)
        {
            if ( stripByteOrderMark )
                if ( data.Length >= offset + 3 && data[offset] == 0b11101111 && data[offset + 1] == 0b10111011 && data[offset + 2] == 0b10111111 )
                {
                    offset += 3;
                    length = Math.Max( 0, length - 3 );
                }
            // An offset at or past the end yields an empty string instead of an exception.
            if ( offset >= data.Length )
                return "";
            return utf8.GetString( ((IBinaryDataDotNet)data).Data, offset, length );
        }
    }
}
