/*
 * Converts between strings and BinaryData through UTF-8. The single-argument overloads cover the
 * whole string or the whole data.
 */
using System.Text;

namespace Brivizo.Text
{
	public class UTF8
	{
		public static BinaryData ToBinaryData(string str)
		{
			return ToBinaryData(str, 0, str.Length);
		}

		/// <summary>
		/// Here offset and length count UTF-16 chars of str, not bytes, so the result can be longer
		/// than length; for example, "é" gives 2 bytes.
		/// </summary>
		public static BinaryData ToBinaryData(string str, int offset, int length)
		{
			return new BinaryData(Encoding.UTF8.GetBytes(str.Substring(offset, length)));
		}

		public static string FromBinaryData(BinaryData data)
		{
			return FromBinaryData(data, 0, data.Length);
		}

		/// <summary>
		/// Here offset and length count bytes of data.
		/// </summary>
		public static string FromBinaryData(BinaryData data, int offset, int length)
		{
			return Encoding.UTF8.GetString(data.Data, offset, length);
		}
	}
}
