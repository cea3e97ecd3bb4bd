/*
 * Exception subclass that adds no members; its three constructors pass an optional message and
 * inner exception straight to Exception.
 */
using System;

namespace TexturePacker
{
    public class AnimationDataException : Exception
    {
        public AnimationDataException()
            : base()
        {
        }

        public AnimationDataException(string message)
            : base(message)
        {
        }

        public AnimationDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
