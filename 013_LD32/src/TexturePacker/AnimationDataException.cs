using System;

namespace TexturePacker
{
	/// <summary>
	/// A special exception for errors in the texture packer animation data.
	/// </summary>
	public class AnimationDataException : Exception
	{
		/// <summary>
		/// Creates a new AnimationDataException.
		/// </summary>
		public AnimationDataException()
		{}
		
		/// <summary>
		/// Creates a new AnimationDataException with the given message.
		/// </summary>
		public AnimationDataException(string message) : base (message)
		{}
		
		/// <summary>
		/// Creates a new AnimationDataException with the given message and the given innerException.
		/// </summary>
		public AnimationDataException(string message, Exception innerException) : base (message, innerException)
		{}
	}
}
