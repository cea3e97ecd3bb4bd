/*
 * Custom exception type with the three standard constructors, each passing its arguments unchanged
 * to Exception.
 */
using System;

namespace Brivizo.DotNet.OpenAL
{
    public class OggVorbisException : Exception
    {
        public OggVorbisException()
            : base()
        {
        }

        public OggVorbisException(string message)
            : base(message)
        {
        }

        public OggVorbisException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
