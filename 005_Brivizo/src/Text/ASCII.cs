/*
 * Converts between strings and BinaryData one char per byte, with no encoding table.
 */
namespace Brivizo.Text
{
	public static class ASCII
	{
		public static BinaryData ToBinaryData(string str, int offset, int length)
		{
			var data = new BinaryData(length);
			var bytes = data.Data;

			for (int i = 0, c = offset; i < length; ++i, ++c)
			{
				// The cast keeps only the low 8 bits, so U+00E9 stays 0xE9 but U+0101 becomes
				// 0x01.
				bytes[i] = (byte)str[c];
			}

			return data;
		}

		public static string FromBinaryData(BinaryData data, int offset, int length)
		{
			var bytes = data.Data;
			var chars = new char[length];

			for (int i = 0, c = offset; i < length; ++i, ++c)
			{
				// Each byte widens to the char of the same value, 0 to 255.
				chars[i] = (char)bytes[c];
			}

			return new string(chars);
		}
	}
}
