/*
 * Exception for failed seeks, with a default message plus the usual message and inner-exception
 * constructors.
 */
using System;

namespace Brivizo
{
	public class SeekException : Exception
	{
		public SeekException() : base("An exception occurred while seeking.") { }
		public SeekException(string message) : base(message) { }
		public SeekException(string message, Exception innerException) : base(message, innerException) { }
	}
}
