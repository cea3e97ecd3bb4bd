using System;

namespace Brivizo.Vertices
{
	/// <summary>
	/// Vertex indices of one integer type in memory, filled from Offset on and sent to a GL
	/// buffer. Offset and Length count indices; ByteOffset and ByteLength give the same in bytes.
	/// </summary>
	public class IndexBufferData
	{
		// The one of these that matches Type; the other is null.
		internal ushort[] UInt16Data;
		internal uint[] UInt32Data;

		public IndexBufferData(IndexBufferType type, int length)
		{
			Type = type;
			if (type == IndexBufferType.UInt16)
				UInt16Data = new ushort[length];
			else
				UInt32Data = new uint[length];
		}

		public IndexBufferType Type { get; private set; }

		/// <summary>
		/// The number of indices written so far; the next one goes here.
		/// </summary>
		public int Offset { get; set; }

		public int Length
		{
			get { return UInt16Data != null ? UInt16Data.Length : UInt32Data.Length; }
		}

		/// <summary>
		/// The most vertices that the indices of this type can tell apart.
		/// </summary>
		public int MaxVertices
		{
			get { return Type == IndexBufferType.UInt16 ? ushort.MaxValue + 1 : int.MaxValue; }
		}

		public int ByteOffset
		{
			get { return Offset * IndexSize; }
		}

		public int ByteLength
		{
			get { return Length * IndexSize; }
		}

		int IndexSize
		{
			get { return Type == IndexBufferType.UInt16 ? sizeof(ushort) : sizeof(uint); }
		}

		public int this[int index]
		{
			set
			{
				if (UInt16Data != null)
					UInt16Data[index] = (ushort)value;
				else
					UInt32Data[index] = (uint)value;
			}
		}

		/// <summary>
		/// Grows or shrinks the memory to length indices, keeping those that fit.
		/// </summary>
		public void Resize(int length)
		{
			if (UInt16Data != null)
				Array.Resize(ref UInt16Data, length);
			else
				Array.Resize(ref UInt32Data, length);
		}
	}
}
