using System;

namespace Brivizo
{
	/// <summary>
	/// A type lacks the attribute it needs, e.g. a type given to File.Load without LoadableFrom.
	/// </summary>
	public class MissingAttributeException : Exception
	{
		public MissingAttributeException(Type type, Type attribute)
			: base("Type " + type.FullName + " is not marked with " + attribute.Name)
		{
		}
	}
}
