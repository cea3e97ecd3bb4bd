using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Brivizo
{
	/// <summary>
	/// Gives any list one untyped face. Values added to a typed list are first changed to its
	/// element type with the invariant culture, so a number read as a double can go into a list of
	/// ints.
	/// </summary>
	public class ListWrapper
	{
		readonly Type elementType;

		public ListWrapper(object list)
		{
			List = (IList)list;
			foreach (var type in List.GetType().GetInterfaces())
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>))
					elementType = type.GetGenericArguments()[0];
			}
		}

		public static ListWrapper From(object list)
		{
			return list as ListWrapper ?? new ListWrapper(list);
		}

		/// <summary>
		/// The wrapped list.
		/// </summary>
		public IList List { get; private set; }

		public int Count
		{
			get { return List.Count; }
		}

		public object this[int index]
		{
			get { return List[index]; }
		}

		public void Clear()
		{
			List.Clear();
		}

		public void Add(object value)
		{
			if (value != null && elementType != null && !elementType.IsInstanceOfType(value))
				value = Convert.ChangeType(value, Nullable.GetUnderlyingType(elementType) ?? elementType, CultureInfo.InvariantCulture);
			List.Add(value);
		}
	}
}
