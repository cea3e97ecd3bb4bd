/*
 * An exception that only hands its message and optional inner exception to Exception.
 */
using System;

namespace Brivizo
{
	public class TypeReflectionException : Exception
	{
		public TypeReflectionException(string message) : base(message) { }
		public TypeReflectionException(string message, Exception innerException) : base(message, innerException) { }
	}
}
