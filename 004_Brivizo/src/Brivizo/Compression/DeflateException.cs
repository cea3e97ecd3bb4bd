using System;
using System.Numerics;

namespace Brivizo.Compression
{
    /// <summary>
    /// When compressing or decompressing, an exception is thrown if there is an error.
    /// </summary>
    public class DeflateException : Exception
    {
        public DeflateException()
        {
        }

        public DeflateException( string message )
            : base( message )
        {
        }

        /// <summary>
        /// Keeps the original failure as InnerException, so its stack trace is preserved when
        /// rethrowing.
        /// </summary>
        public DeflateException( string message, Exception inner )
            : base( message, inner )
        {
        }
    }
}
