using System.Collections.Generic;

namespace Brivizo
{
	/// <summary>
	/// A list that grows like a script array: setting an index at or past the end first pads the
	/// list with default values up to it.
	/// </summary>
	public class FlexibleList<T> : List<T>
	{
		public FlexibleList() { }

		public FlexibleList(int capacity) : base(capacity) { }

		public FlexibleList(IEnumerable<T> collection) : base(collection) { }

		public new T this[int index]
		{
			get { return base[index]; }
			set
			{
				while (Count <= index)
					Add(default(T));
				base[index] = value;
			}
		}
	}
}
