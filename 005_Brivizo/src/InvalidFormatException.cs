using System;

namespace Brivizo
{
	/// <summary>
	/// A value, such as a path, is not in the form it must have.
	/// </summary>
	public class InvalidFormatException : Exception
	{
		public InvalidFormatException(string message) : base(message)
		{
		}
	}
}
