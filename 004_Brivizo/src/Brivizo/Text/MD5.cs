/*
 * Computes MD5 digests of strings, hashed as their UTF-8 bytes, or of BinaryData. The result is
 * either lowercase hex text or the raw digest wrapped in a new BinaryData. Both Hash overloads
 * build their hex text through one per-thread StringBuilder in BytesToHex.
 */
using System;

namespace Brivizo.Text
{
    // Replacement for System.Security.Cryptography.MD5 to compute md5's provided our BinaryData struct wraps the byte array
    public static class MD5
    {
        /// <summary>
        /// Each thread gets its own builder, created lazily by hexBuilder, because a thread-static
        /// field initializer would run for one thread only.
        /// </summary>
        [ThreadStatic]
        private static System.Text.StringBuilder _hexBuilder;
        private static System.Text.StringBuilder hexBuilder { get { return _hexBuilder ?? (_hexBuilder = new System.Text.StringBuilder()); } }

        public static string Hash(string str)
        {
            return BytesToHex( System.Security.Cryptography.MD5.Create().ComputeHash( UTF8.ToBinaryData( str ).Data ) );
        }

        public static string Hash(BinaryData data)
        {
            return BytesToHex( System.Security.Cryptography.MD5.Create().ComputeHash( ((IBinaryDataDotNet)data).Data ) );
        }

        public static BinaryData GetBinary(string str)
        {
            return new BinaryData( System.Security.Cryptography.MD5.Create().ComputeHash( UTF8.ToBinaryData( str ).Data ) );
        }

        public static BinaryData GetBinary(BinaryData data)
        {
            return new BinaryData( System.Security.Cryptography.MD5.Create().ComputeHash( ((IBinaryDataDotNet)data).Data ) );
        }

        private static string BytesToHex(byte[] data)
        {
            // Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and a 16-byte digest
            // gives 32 characters; finally clears the builder so the next call on this thread
            // starts empty, even after an exception.
            var hex = hexBuilder;
            try
            {
                for ( int i = 0; i < data.Length; i++ )
                    hex.Append( data[ i ].ToString( "x2" ) );
                return hex.ToString();
            }
            finally
            {
                hex.Clear();
            }
        }
    }
}
