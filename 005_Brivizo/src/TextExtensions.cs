namespace Brivizo
{
	/// <summary>
	/// String helpers of the GUI.
	/// </summary>
	public static class TextExtensions
	{
		/// <summary>
		/// True for null or "".
		/// </summary>
		public static bool IsEmpty(this string value)
		{
			return string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// The text with its CR and LF characters taken out; null stays null.
		/// </summary>
		public static string RemoveNewlines(this string value)
		{
			return value == null ? null : value.Replace("\r", string.Empty).Replace("\n", string.Empty);
		}
	}
}
