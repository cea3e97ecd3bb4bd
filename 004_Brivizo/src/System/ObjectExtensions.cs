using System.Globalization;

namespace System
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// Formats a value with the invariant culture; a bool gives "True" or "False", a regular
		/// expression its pattern.
		/// </summary>
		public static string ToStringInvariant(this object value)
		{
			var formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		/// <summary>
		/// True when a reference (or a boxed nullable) is null; a value type never is.
		/// </summary>
		public static bool IsRefNull<T>(this T value)
		{
			return value == null;
		}

		/// <summary>
		/// The name of an enum value.
		/// </summary>
		public static string GetName<T>(this T value) where T : struct
		{
			return value.ToString();
		}
	}
}
