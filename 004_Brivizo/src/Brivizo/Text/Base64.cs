using System;

namespace Brivizo.Text
{
	/// <summary>
	/// Standard Base64 (RFC 4648, with padding) of binary data.
	/// </summary>
	public static class Base64
	{
		public static string Encode(BinaryData data)
		{
			return Convert.ToBase64String(data.Data, 0, data.Length);
		}

		/// <summary>
		/// Throws <see cref="FormatException"/> when the text is not Base64.
		/// </summary>
		public static BinaryData Decode(string text)
		{
			return new BinaryData(Convert.FromBase64String(text));
		}
	}
}
