/*
 * Generic helpers that check at run time that T is an enum, then list its values, test whether an
 * int equals one of them, or turn an int into T only when it does. TryCast relies on IsDefined.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo
{
	public class EnumHelper
	{
		public static IEnumerable<T> GetValues<T>() where T : struct
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("Generic type argument must be Enum type.");
			}

			foreach (var value in Enum.GetValues(typeof(T)).Cast<T>())
			{
				yield return value;
			}
		}

		public static bool IsDefined<T>(int value) where T : struct
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("Generic type argument must be Enum type.");
			}

			// Unboxing each value to int works only when the enum's underlying type is int; other
			// underlying types make Cast throw InvalidCastException.
			return (Enum.GetValues(typeof(T)).Cast<int>().Contains(value));
		}

		public static bool TryCast<T>(int value, out T result) where T : struct
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("Generic type argument must be Enum type.");
			}

			if (IsDefined<T>(value))
			{
				// Boxing to object and then unboxing to T is needed because C# has no direct
				// conversion from int to an unconstrained T.
				result = (T)(object)value;
				return true;
			}
			else
			{
				result = default(T);
				return false;
			}
		}
	}
}
