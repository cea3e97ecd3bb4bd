using System.Collections.Generic;

namespace Brivizo
{
	/// <summary>
	/// A dictionary that <see cref="Serialization.Json.Convert{T}"/> fills from a JSON object; also
	/// the store of a JSON object value.
	/// </summary>
	public class ReflectableDict<TKey, TValue> : Dictionary<TKey, TValue>
	{
		public ReflectableDict() { }

		public ReflectableDict(int capacity) : base(capacity) { }
	}
}
