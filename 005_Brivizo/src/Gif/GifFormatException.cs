using System;

namespace Brivizo.Gif
{
    /// <summary>
    /// The exception that is thrown when the content of a GIF stream is invalid.
    /// </summary>
    public class GifFormatException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GifFormatException"/> class.
        /// </summary>
        public GifFormatException() {}
        /// <summary>
        /// Initializes a new instance of the <see cref="GifFormatException"/> class with a specified error message.	
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GifFormatException(string message) : base(message) {}
        /// <summary>
        /// Initializes a new instance of the <see cref="GifFormatException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception. 
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the inner parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public GifFormatException(string message, Exception inner) : base(message, inner) {}
    }
}
