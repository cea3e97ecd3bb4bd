namespace Brivizo
{
	public partial class BinaryData : IBinaryDataDotNet
	{
		byte[] IBinaryDataDotNet.Data { get { return buffer; } }

		/// <summary>
		/// Takes the array as the backing store; Length becomes its size.
		/// </summary>
		void IBinaryDataDotNet.SetBuffer(byte[] newBuffer)
		{
			buffer = newBuffer;
			length = newBuffer.Length;
			location = 0;
		}

		/// <summary>
		/// Copies count bytes from src at srcOffset to dst at dstOffset, as Buffer.BlockCopy does with
		/// their arrays.
		/// </summary>
		public static void BlockCopy(BinaryData src, int srcOffset, BinaryData dst, int dstOffset, int count)
		{
			System.Buffer.BlockCopy(src.buffer, srcOffset, dst.buffer, dstOffset, count);
		}

		/// <summary>
		/// The bytes as text: Array gives decimal numbers, HexUpperCase and HexLowerCase two hex
		/// digits each. separate puts ", " between the numbers of an array and " " between hex bytes;
		/// prefix writes "0x" before each hex byte, and makes an array's numbers hex too; enclose puts
		/// the whole in square brackets. For the bytes 1 and 255, (Array, true, false, true) gives
		/// "[1, 255]".
		/// </summary>
		public string ToString(BinaryTextFormat format, bool separate, bool prefix, bool enclose)
		{
			var text = new System.Text.StringBuilder();
			if (enclose)
				text.Append('[');
			for (var i = 0; i < length; i++)
			{
				if (i > 0 && format == BinaryTextFormat.Array)
					text.Append(separate ? ", " : ",");
				else if (i > 0 && separate)
					text.Append(' ');
				if (prefix)
					text.Append("0x");
				if (format == BinaryTextFormat.Array && !prefix)
					text.Append(buffer[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
				else
					text.Append(buffer[i].ToString(format == BinaryTextFormat.HexLowerCase ? "x2" : "X2", System.Globalization.CultureInfo.InvariantCulture));
			}
			if (enclose)
				text.Append(']');
			return text.ToString();
		}
	}
}
