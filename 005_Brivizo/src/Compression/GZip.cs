using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Brivizo.Compression
{
	/// <summary>
	/// Inflates gzip data: at once with Inflate, or a block at a time with BeginInflate, whose
	/// Resumable takes one step per Resume and holds the bytes in Result when it is done.
	/// </summary>
	public class GZip : IResumable
	{
		/// <summary>
		/// The bytes inflated by one step.
		/// </summary>
		const int BlockSize = 65536;

		readonly BinaryData data;
		readonly int offset, size;

		GZip(BinaryData data, int offset, int size)
		{
			this.data = data;
			this.offset = offset;
			this.size = size;
		}

		/// <summary>
		/// The inflated bytes, once the work is done.
		/// </summary>
		public BinaryData Result { get; private set; }

		/// <summary>
		/// Inflates size bytes of data from offset.
		/// </summary>
		public static BinaryData Inflate(BinaryData data, int offset, int size)
		{
			var gzip = new GZip(data, offset, size);
			foreach (var step in gzip.Start())
			{
			}
			return gzip.Result;
		}

		public static Resumable<GZip> BeginInflate(BinaryData data, int offset, int size)
		{
			return new Resumable<GZip>(new GZip(data, offset, size));
		}

		public IEnumerable<int> Start()
		{
			var block = new byte[BlockSize];
			using (var output = new MemoryStream())
			using (var input = new GZipStream(new MemoryStream(((IBinaryDataDotNet)data).Data, offset, size, false), CompressionMode.Decompress))
			{
				int read;
				while ((read = input.Read(block, 0, block.Length)) > 0)
				{
					output.Write(block, 0, read);
					yield return (int)output.Length;
				}
				Result = new BinaryData(output.ToArray());
			}
		}
	}
}
