using System.Collections.Generic;

namespace Brivizo
{
	/// <summary>
	/// A list that <see cref="Serialization.Json.Convert{T}"/> fills from a JSON array.
	/// </summary>
	public class ReflectableList<T> : List<T>
	{
		public ReflectableList() { }

		public ReflectableList(IEnumerable<T> collection) : base(collection) { }
	}
}
