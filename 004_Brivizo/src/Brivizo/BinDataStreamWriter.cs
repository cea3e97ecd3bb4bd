using System;
using System.IO;
using Brivizo.Text;

namespace Brivizo
{
	/// <summary>
	/// Writes binary values to a stream. Numbers use <see cref="DefaultEndian"/> unless a byte
	/// order is given.
	/// </summary>
	public class BinDataStreamWriter : IBinaryWriter
	{
		readonly bool leaveOpen;
		Stream stream;

		/// <param name="leaveOpen">If true, closing the writer leaves the stream open.</param>
		public BinDataStreamWriter(Stream stream, Endian endian, bool leaveOpen = false)
		{
			this.stream = stream;
			this.leaveOpen = leaveOpen;
			DefaultEndian = endian;
		}

		public Endian DefaultEndian { get; set; }

		public Stream Stream
		{
			get { return stream; }
		}

		public void Write(BinaryData buffer, int offset, int count)
		{
			stream.Write(buffer.Data, offset, count);
		}

		public void Write(byte[] data, int offset, int count)
		{
			stream.Write(data, offset, count);
		}

		public void Write(BinaryData data)
		{
			Write(data, 0, data.Length);
		}

		public void Write(byte[] data)
		{
			Write(data, 0, data.Length);
		}

		public void WriteBool(bool value)
		{
			stream.WriteByte(value ? (byte)1 : (byte)0);
		}

		public void WriteByte(byte value)
		{
			stream.WriteByte(value);
		}

		public void WriteSByte(sbyte value)
		{
			stream.WriteByte((byte)value);
		}

		public void WriteDouble(double value)
		{
			WriteDouble(value, DefaultEndian);
		}

		public void WriteDouble(double value, Endian endian)
		{
			Write(BinConverter.GetBytes(value, endian));
		}

		public void WriteInt16(short value)
		{
			WriteInt16(value, DefaultEndian);
		}

		public void WriteInt16(short value, Endian endian)
		{
			Write(BinConverter.GetBytes(value, endian));
		}

		public void WriteInt32(int value)
		{
			WriteInt32(value, DefaultEndian);
		}

		public void WriteInt32(int value, Endian endian)
		{
			Write(BinConverter.GetBytes(value, endian));
		}

		public void WriteSingle(float value)
		{
			WriteSingle(value, DefaultEndian);
		}

		public void WriteSingle(float value, Endian endian)
		{
			Write(BinConverter.GetBytes(value, endian));
		}

		public void WriteUInt16(ushort value)
		{
			WriteUInt16(value, DefaultEndian);
		}

		public void WriteUInt16(ushort value, Endian endian)
		{
			Write(BinConverter.GetBytes(value, endian));
		}

		public void WriteUInt32(uint value)
		{
			WriteUInt32(value, DefaultEndian);
		}

		public void WriteUInt32(uint value, Endian endian)
		{
			Write(BinConverter.GetBytes(value, endian));
		}

		/// <summary>
		/// Writes the UTF-8 byte count as an Int32, then the bytes. A null string is written as an
		/// empty one when allowNull is true, and throws otherwise.
		/// </summary>
		public void WriteString(string value, bool allowNull = false)
		{
			if (value == null && !allowNull)
				throw new ArgumentNullException("value");
			var bytes = UTF8.ToBinaryData(value ?? "");
			WriteInt32(bytes.Length);
			Write(bytes);
		}

		public void Close()
		{
			Dispose();
		}

		public void Dispose()
		{
			if (stream != null)
			{
				stream.Flush();
				if (!leaveOpen)
					stream.Dispose();
			}
			stream = null;
		}
	}
}
