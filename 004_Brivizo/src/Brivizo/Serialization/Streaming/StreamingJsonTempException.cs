/*
 * A plain Exception subclass that adds no state; its constructors only forward an optional message
 * and inner exception to the base class.
 */
using System;
namespace Brivizo.Serialization.Streaming
{
    public class StreamingJsonTempException : Exception
    {
        public StreamingJsonTempException()
        {
        }
        public StreamingJsonTempException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// The wrapped exception becomes InnerException, keeping the original cause available to
        /// callers.
        /// </summary>
        public StreamingJsonTempException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
