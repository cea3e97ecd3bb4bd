using System;

namespace Brivizo.Vertices
{
	/// <summary>
	/// Float vertex components in memory, filled from Offset on and sent to a GL buffer. Offset and
	/// Length count components; ByteOffset and ByteLength give the same in bytes.
	/// </summary>
	public class VertexBufferData
	{
		internal float[] Data;

		public VertexBufferData(int length)
		{
			Data = new float[length];
		}

		/// <summary>
		/// The number of components written so far; the next one goes here.
		/// </summary>
		public int Offset { get; set; }

		public int Length
		{
			get { return Data.Length; }
		}

		public int ByteOffset
		{
			get { return Offset * sizeof(float); }
		}

		public int ByteLength
		{
			get { return Data.Length * sizeof(float); }
		}

		public float this[int index]
		{
			set { Data[index] = value; }
		}

		/// <summary>
		/// Grows or shrinks the memory to length components, keeping those that fit.
		/// </summary>
		public void Resize(int length)
		{
			Array.Resize(ref Data, length);
		}
	}
}
