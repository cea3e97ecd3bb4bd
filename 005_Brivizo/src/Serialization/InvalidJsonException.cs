/*
 * Exception for malformed JSON that can carry the character offset where parsing failed.
 */
using System;

namespace Brivizo.Serialization
{
	public class InvalidJsonException : Exception
	{
		/// <summary>
		/// The value -1, set by the constructors without a position, means no offset is known.
		/// </summary>
		public Int32 Position { get; set; }
		/// <summary>
		/// True for any offset of zero or more.
		/// </summary>
		public Boolean HasPosition { get { return Position > -1; } }

		public InvalidJsonException() { Position = -1; }
		public InvalidJsonException(String message) : base(message) { Position = -1; }
		public InvalidJsonException(String message, Exception innerException) : base(message, innerException) { Position = -1; }

		public InvalidJsonException(Int32 pos) { Position = pos; }
		public InvalidJsonException(Int32 pos, String message) : base(message) { Position = pos; }
		public InvalidJsonException(Int32 pos, String message, Exception innerException) : base(message, innerException) { Position = pos; }
	}
}
