/*
 * Reads typed values from a wrapped stream. Every fixed-size number is gathered by Fill into one
 * shared 8-byte scratch array, then decoded by BinConverter at offset 0 in the byte order given,
 * or else DefaultEndian. Strings are an Int32 length read the same way, followed by that many
 * UTF-8 bytes. Dispose closes the stream unless leaveOpen was set, and drops the reference either
 * way.
 */
using System;
using System.IO;
using Brivizo.Text;

namespace Brivizo
{
	/// <summary>
	/// Reads binary values from a stream. Numbers use <see cref="DefaultEndian"/> unless a byte
	/// order is given; a read past the end of the stream throws <see cref="EndOfStreamException"/>.
	/// </summary>
	public class BinDataStreamReader : IBinaryReader
	{
		readonly bool leaveOpen;
		/// <summary>
		/// Large enough for a double, the widest value. Each numeric read overwrites it, so the
		/// array Fill returns holds those bytes only until the next read.
		/// </summary>
		readonly byte[] scratch = new byte[8];
		Stream stream;

		/// <param name="leaveOpen">If true, closing the reader leaves the stream open.</param>
		public BinDataStreamReader(Stream stream, Endian endian, bool leaveOpen = false)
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

		/// <summary>
		/// Passes straight to the stream and may return fewer than count bytes; ReadData and the
		/// numeric reads loop until they have all of them.
		/// </summary>
		public int Read(BinaryData buffer, int offset, int count)
		{
			return stream.Read(buffer.Data, offset, count);
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			return stream.Read(buffer, offset, count);
		}

		public BinaryData ReadData(int count)
		{
			var data = new BinaryData(count);
			Fill(data.Data, count);
			return data;
		}

		public bool ReadBool()
		{
			// Any nonzero byte reads as true, not only 1.
			return ReadByte() != 0;
		}

		public byte ReadByte()
		{
			var value = stream.ReadByte();
			if (value < 0)
				throw new EndOfStreamException();
			return (byte)value;
		}

		public sbyte ReadSByte()
		{
			// Reinterprets the bits, so 0xFF becomes -1.
			return (sbyte)ReadByte();
		}

		public double ReadDouble()
		{
			return ReadDouble(DefaultEndian);
		}

		public double ReadDouble(Endian endian)
		{
			return BinConverter.ToDouble(Fill(scratch, 8), 0, endian);
		}

		public short ReadInt16()
		{
			return ReadInt16(DefaultEndian);
		}

		public short ReadInt16(Endian endian)
		{
			return BinConverter.ToInt16(Fill(scratch, 2), 0, endian);
		}

		public int ReadInt32()
		{
			return ReadInt32(DefaultEndian);
		}

		public int ReadInt32(Endian endian)
		{
			return BinConverter.ToInt32(Fill(scratch, 4), 0, endian);
		}

		public float ReadSingle()
		{
			return ReadSingle(DefaultEndian);
		}

		public float ReadSingle(Endian endian)
		{
			return BinConverter.ToSingle(Fill(scratch, 4), 0, endian);
		}

		public ushort ReadUInt16()
		{
			return ReadUInt16(DefaultEndian);
		}

		public ushort ReadUInt16(Endian endian)
		{
			return BinConverter.ToUInt16(Fill(scratch, 2), 0, endian);
		}

		public uint ReadUInt32()
		{
			return ReadUInt32(DefaultEndian);
		}

		public uint ReadUInt32(Endian endian)
		{
			return BinConverter.ToUInt32(Fill(scratch, 4), 0, endian);
		}

		/// <summary>
		/// Reads an Int32 byte count, then that many bytes of UTF-8 (the form
		/// <see cref="BinDataStreamWriter.WriteString"/> writes).
		/// </summary>
		public string ReadString(bool allowNull = false)
		{
			var length = ReadInt32();
			// A zero length gives null only when allowNull is set; otherwise it goes on to decode
			// zero bytes.
			if (length == 0 && allowNull)
				return null;
			return UTF8.FromBinaryData(ReadData(length), false);
		}

		public void Close()
		{
			Dispose();
		}

		public void Skip(int count)
		{
			// Only the read path checks for the end, throwing EndOfStreamException when too few
			// bytes remain; the seek is left to the stream.
			if (stream.CanSeek)
				stream.Seek(count, System.IO.SeekOrigin.Current);
			else
				ReadData(count);
		}

		public void Dispose()
		{
			if (stream != null && !leaveOpen)
				stream.Dispose();
			// Cleared even with leaveOpen, so a second Dispose or Close does nothing.
			stream = null;
		}

		byte[] Fill(byte[] buffer, int count)
		{
			// A single Read may return part of the request. Asking for 4 bytes and getting 3 then
			// 1 gives read = 3, then a call for the remaining 1 byte at offset 3.
			for (int read = 0; read < count;)
			{
				var n = stream.Read(buffer, read, count - read);
				if (n <= 0)
					throw new EndOfStreamException();
				read += n;
			}
			return buffer;
		}
	}
}
