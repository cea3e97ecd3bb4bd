using System;

namespace Brivizo
{
	/// <summary>
	/// Thrown when a JSON value is indexed or enumerated in a way its kind does not allow: a key
	/// or index that is not there, or a key on an array, an index on an object.
	/// </summary>
	public class JsonIndexException : Exception
	{
		public JsonIndexException(string message) : base(message) { }
	}
}
