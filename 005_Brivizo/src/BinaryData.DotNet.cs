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
	}
}
