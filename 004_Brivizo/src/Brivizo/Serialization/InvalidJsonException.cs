/*
 * Exception for JSON failures that can carry a character position; the constructors without a
 * position store -1, so HasPosition is true only when a position of zero or more was given.
 */
using System;
namespace Brivizo.Serialization
{
	public class InvalidJsonException : Exception
	{
		public int Position { get; set; }
		public bool HasPosition
		{
			// Position has a public setter, so this reflects whatever value was last assigned.
			get { return Position > -1; }
		}

		public InvalidJsonException() : base()
		{
			Position = -1;
		}

		public InvalidJsonException(string message) : base(message)
		{
			Position = -1;
		}

		public InvalidJsonException(string message, Exception innerException) : base(message, innerException)
		{
			Position = -1;
		}
		
		public InvalidJsonException(int pos) : base()
		{
			Position = pos;
		}

		public InvalidJsonException(int pos, string message) : base(message)
		{
			Position = pos;
		}

		public InvalidJsonException(int pos, string message, Exception innerException) : base(message, innerException)
		{
			Position = pos;
		}
	}
}
