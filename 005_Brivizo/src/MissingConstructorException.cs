using System;

namespace Brivizo
{
	/// <summary>
	/// A type lacks a public constructor taking the one argument it must take, e.g. the Canvas,
	/// BinaryData or string that File.Load makes from the file.
	/// </summary>
	public class MissingConstructorException : Exception
	{
		public MissingConstructorException(Type type, Type argument)
			: base("Type " + type.FullName + " has no public constructor taking " + argument.FullName)
		{
		}
	}
}
