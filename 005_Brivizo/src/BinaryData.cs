/*
 * Holds a byte array with a logical length, a read/write cursor and a default byte order, and
 * reads and writes primitives in it through BinConverter. Most primitives come in two forms. One
 * takes an explicit location and leaves the cursor alone. The other works at the cursor and then
 * calls Seek by the value's size, which checks the new position against 0 and Length. Overloads
 * without an Endian argument use the instance order, while those with one override it for that
 * call only. WriteData copies byte ranges from another instance.
 */
using System;
using System.IO;
using System.Linq;

namespace Brivizo
{
    [LoadableFromAttribute(FileType.Binary)]
    public partial class BinaryData : IFileResult
    {
        /// <summary>
        /// Default order for the overloads without an Endian argument. The setter below only ever
        /// stores Little or Big here.
        /// </summary>
        private Endian dataEndian;
        /// <summary>
        /// Logical size used by Seek, Slice and WriteData. It starts equal to the array size, but
        /// the Length setter can change it without resizing buffer.
        /// </summary>
        private int length;
        /// <summary>
        /// Cursor for the overloads without a location. It may equal length, one past the last
        /// byte.
        /// </summary>
        private int location;
        private byte[] buffer;
        /// <summary>
        /// Initialised from the host before any constructor body runs, and kept in step with
        /// dataEndian by the Endian setter.
        /// </summary>
        private bool littleEndian = BinConverter.IsLittleEndian;

        /// <summary>
        /// Starts in host order, so without an explicit Endian a buffer reads and writes the way
        /// the host does.
        /// </summary>
        public BinaryData()
        {
            dataEndian = littleEndian ? Endian.Little : Endian.Big;
        }

        /// <summary>
        /// Relative move: a negative offset moves backward.
        /// </summary>
        public void Seek(int offset)
        {
            location += offset;
            ValidateOffset();
        }

        /// <summary>
        /// End counts backward. With length 10, offset 4 puts the cursor at 6, and offset 0 puts it
        /// at 10, the end.
        /// </summary>
        public void Seek(int offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    location = offset;
                    break;
                case SeekOrigin.End:
                    location = length - offset;
                    break;
                case SeekOrigin.Current:
                default:
                    location += offset;
                    break;
            }

            ValidateOffset();
        }

        /// <summary>
        /// Valid positions run from 0 to length inclusive, so sitting at the end passes, but a read
        /// there reaches past the last byte. The method is virtual, so subclasses can override this
        /// rule.
        /// </summary>
        protected virtual void ValidateOffset()
        {
            if (location < 0)
            {
                throw new SeekException("Seeked past start of data, location: " + location + ".");
            }

            if (location > length)
            {
                throw new SeekException("Seeked past end of data, location: " + location + ", length: " + length);
            }
        }

        /// <summary>
        /// Returns a new instance holding a copy of length bytes starting at location. The cursor
        /// is neither used nor moved.
        /// </summary>
        public BinaryData Slice(int location, int length)
        {
            if (location + length < 0 || location + length > this.length)
            {
                throw new ArgumentOutOfRangeException();
            }

            return CopyBytes(location, length);
        }

        /// <summary>
        /// The backing array itself, not a copy. BinConverter, BinaryStream and the explicit byte[]
        /// conversion all work on it directly, so their writes change this instance.
        /// </summary>
        internal byte[] Data
        {
            get
            {
                return buffer;
            }
        }

        /// <summary>
        /// Copies the whole source, by its Length, at the cursor and advances the cursor past it.
        /// </summary>
        public void WriteData(BinaryData data)
        {
            WriteData(location, data, 0, data.length);
            Seek(data.Length);
        }

        /// <summary>
        /// Copies from srcIndex to the end of the source. With a source of length 10 and srcIndex
        /// 3, seven bytes are written and the cursor moves by 7.
        /// </summary>
        public void WriteData(BinaryData data, int srcIndex)
        {
            var length = data.length - srcIndex;
            WriteData(location, data, srcIndex, length);
            Seek(length);
        }

        public void WriteData(BinaryData data, int srcIndex, int length)
        {
            WriteData(location, data, srcIndex, length);
            Seek(length);
        }

        /// <summary>
        /// The overloads that take a location leave the cursor unchanged.
        /// </summary>
        public void WriteData(int location, BinaryData data)
        {
            WriteData(location, data, 0, data.length);
        }

        public void WriteData(int location, BinaryData data, int srcIndex)
        {
            WriteData(location, data, srcIndex, data.length - srcIndex);
        }

        /// <summary>
        /// Any nonzero byte reads as true.
        /// </summary>
        public bool ReadBool(int location)
        {
            return this[location] != 0;
        }

        public bool ReadBool()
        {
            var data = ReadBool(location);
            Seek(1);
            return data;
        }

        public byte ReadByte(int location)
        {
            var data = this[location];
            return data;
        }

        public byte ReadByte()
        {
            var data = ReadByte(location);
            Seek(1);
            return data;
        }

        public sbyte ReadSByte()
        {
            var data = ReadSByte(location);
            Seek(1);
            return data;
        }

        /// <summary>
        /// Cursor reads use the instance order and advance by the value's size after reading, so
        /// the Seek check comes after the bytes were read.
        /// </summary>
        public short ReadInt16()
        {
            var data = ReadInt16(location);
            Seek(2);
            return data;
        }

        public ushort ReadUInt16()
        {
            var data = ReadUInt16(location);
            Seek(2);
            return data;
        }

        public int ReadInt32()
        {
            var data = ReadInt32(location);
            Seek(4);
            return data;
        }

        public uint ReadUInt32()
        {
            var data = ReadUInt32(location);
            Seek(4);
            return data;
        }

        public float ReadSingle()
        {
            var data = ReadSingle(location);
            Seek(4);
            return data;
        }

        public double ReadDouble()
        {
            var data = ReadDouble(location);
            Seek(8);
            return data;
        }

        /// <summary>
        /// Same as the cursor reads above, but with the order given for this call only. The
        /// instance order is not changed.
        /// </summary>
        public short ReadInt16(Endian endian)
        {
            var data = ReadInt16(location, endian);
            Seek(2);
            return data;
        }

        public ushort ReadUInt16(Endian endian)
        {
            var data = ReadUInt16(location, endian);
            Seek(2);
            return data;
        }

        public int ReadInt32(Endian endian)
        {
            var data = ReadInt32(location, endian);
            Seek(4);
            return data;
        }

        public uint ReadUInt32(Endian endian)
        {
            var data = ReadUInt32(location, endian);
            Seek(4);
            return data;
        }

        public float ReadSingle(Endian endian)
        {
            var data = ReadSingle(location, endian);
            Seek(4);
            return data;
        }

        public double ReadDouble(Endian endian)
        {
            var data = ReadDouble(location, endian);
            Seek(8);
            return data;
        }

        /// <summary>
        /// Stores 1 or 0 through the indexer.
        /// </summary>
        public void WriteBool(bool value, int location)
        {
            this[location] = value ? (byte)1 : (byte)0;
        }

        public void WriteBool(bool value)
        {
            WriteBool(value, location);
            Seek(1);
        }

        public void WriteByte(byte value, int location)
        {
            this[location] = value;
        }

        public void WriteByte(byte value)
        {
            WriteByte(value, location);
            Seek(1);
        }

        public void WriteSByte(sbyte value)
        {
            WriteSByte(value, location);
            Seek(1);
        }

        /// <summary>
        /// Cursor writes put the bytes at location and then advance by their size.
        /// </summary>
        public void WriteInt16(short value)
        {
            WriteInt16(value, location);
            Seek(2);
        }

        public void WriteUInt16(ushort value)
        {
            WriteUInt16(value, location);
            Seek(2);
        }

        public void WriteInt32(int value)
        {
            WriteInt32(value, location);
            Seek(4);
        }

        public void WriteUInt32(uint value)
        {
            WriteUInt32(value, location);
            Seek(4);
        }

        public void WriteSingle(float value)
        {
            WriteSingle(value, location);
            Seek(4);
        }

        public void WriteDouble(double value)
        {
            WriteDouble(value, location);
            Seek(8);
        }

        public void WriteInt16(short value, Endian endian)
        {
            WriteInt16(value, location, endian);
            Seek(2);
        }

        public void WriteUInt16(ushort value, Endian endian)
        {
            WriteUInt16(value, location, endian);
            Seek(2);
        }

        public void WriteInt32(int value, Endian endian)
        {
            WriteInt32(value, location, endian);
            Seek(4);
        }

        public void WriteUInt32(uint value, Endian endian)
        {
            WriteUInt32(value, location, endian);
            Seek(4);
        }

        public void WriteSingle(float value, Endian endian)
        {
            WriteSingle(value, location, endian);
            Seek(4);
        }

        public void WriteDouble(double value, Endian endian)
        {
            WriteDouble(value, location, endian);
            Seek(8);
        }

        /// <summary>
        /// Maps an order to a flag, resolving System and unknown values to the host order.
        /// </summary>
        private bool GetLittleEndian(Endian endian)
        {
            switch (endian)
            {
                case Endian.Little:
                    return true;
                case Endian.Big:
                    return false;
                case Endian.System:
                default:
                    return BinConverter.IsLittleEndian;
            }
        }

        /// <summary>
        /// The setter turns System, or any other value, into the host's concrete order, so the
        /// getter returns only Little or Big. A change affects later reads and writes, not bytes
        /// already stored.
        /// </summary>
        public Endian Endian
        {
            get
            {
                return dataEndian;
            }
            set
            {
                if (value == Endian.Little)
                {
                    littleEndian = true;
                    dataEndian = Endian.Little;
                }
                else if (value == Endian.Big)
                {
                    littleEndian = false;
                    dataEndian = Endian.Big;
                }
                else
                {
                    littleEndian = BinConverter.IsLittleEndian;
                    dataEndian = littleEndian ? Endian.Little : Endian.Big;
                }
            }
        }

        /// <summary>
        /// Setting Location directly skips ValidateOffset, so no range check happens until the next
        /// Seek.
        /// </summary>
        public int Location {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        /// <summary>
        /// Setting Length only changes the logical size used by the bounds checks. The array keeps
        /// its size.
        /// </summary>
        public int Length {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }

        // the indexer operator which allows BinaryData to behave like an array
        public byte this[long index]
        {
            // Indexes the backing array directly, so the valid range is the array's size and
            // Length plays no part.
            get
            {
                return buffer[index];
            }

            set
            {
                buffer[index] = value;
            }
        }

        /// <summary>
        /// Shares the other instance's array instead of copying it, so writes through either
        /// instance are seen by both.
        /// </summary>
        public BinaryData(BinaryData data) : this()
        {
            buffer = data.buffer;
        }

        /// <summary>
        /// A zero-filled array of the given size, with Length equal to it.
        /// </summary>
        public BinaryData(int length)
            : this()
        {
            this.length = length;
            buffer = new byte[length];
        }

        /// <summary>
        /// Copies the caller's bytes, so later changes to the source array do not affect this
        /// instance.
        /// </summary>
        public BinaryData(byte[] bytes)
            : this()
        {
            length = bytes.Length;
            buffer = new byte[length];
            Buffer.BlockCopy(bytes, 0, buffer, 0, length);
        }

        /// <summary>
        /// Copies count bytes starting at index. Buffer.BlockCopy throws if that range lies outside
        /// bytes.
        /// </summary>
        public BinaryData(byte[] bytes, int index, int count)
        {
            length = count;
            buffer = new byte[length];
            Buffer.BlockCopy(bytes, index, buffer, 0, count);
        }

        /// <summary>
        /// Core copy. The destination end is checked against this instance's Length, and the source
        /// end against the source's array size. For location 8, length 4 and Length 10, the first
        /// check reports a required length of 12.
        /// </summary>
        public void WriteData(int location, BinaryData data, int srcIndex, int length)
        {
            if (location + length > this.length)
            {
                throw new ArgumentOutOfRangeException("Overflow writing data to destination buffer: " +
                    "required length was " + (location + length) + " but actual length was only " + this.length);
            }

            if (srcIndex + length > data.buffer.Length)
            {
                throw new ArgumentOutOfRangeException("Overflow writing data from source buffer: " +
                    "required length was " + (srcIndex + length) + " but actual length was only " + data.buffer.Length);
            }

            Buffer.BlockCopy(data.buffer, srcIndex, buffer, location, length);
        }

        /// <summary>
        /// Copies into a fresh array and wraps it, and BinaryData(byte[]) then copies it once more.
        /// </summary>
        private BinaryData CopyBytes(int location, int length)
        {
            var bytes = new byte[length];

            Buffer.BlockCopy(buffer, location, bytes, 0, length);

            return new BinaryData(bytes);
        }

        // Methods to get primitive values from buffer

        public sbyte ReadSByte(int location)
        {
            // Reinterprets the byte, so 0xFF gives -1.
            return (sbyte)this[location];
        }

        /// <summary>
        /// Location-based reads pass the backing array to BinConverter, so they are bounded by the
        /// array size, not by Length.
        /// </summary>
        public short ReadInt16(int location)
        {
            return BinConverter.ToInt16(buffer, location, dataEndian);
        }

        public ushort ReadUInt16(int location)
        {
            return BinConverter.ToUInt16(buffer, location, dataEndian);
        }

        public int ReadInt32(int location)
        {
            return BinConverter.ToInt32(buffer, location, dataEndian);
        }

        public uint ReadUInt32(int location)
        {
            return BinConverter.ToUInt32(buffer, location, dataEndian);
        }

        public float ReadSingle(int location)
        {
            return BinConverter.ToSingle(buffer, location, dataEndian);
        }

        public double ReadDouble(int location)
        {
            return BinConverter.ToDouble(buffer, location, dataEndian);
        }

        /// <summary>
        /// Explicit-order variants. The instance order is ignored for these calls.
        /// </summary>
        public short ReadInt16(int location, Endian endian)
        {
            return BinConverter.ToInt16(buffer, location, endian);
        }

        public ushort ReadUInt16(int location, Endian endian)
        {
            return BinConverter.ToUInt16(buffer, location, endian);
        }

        public int ReadInt32(int location, Endian endian)
        {
            return BinConverter.ToInt32(buffer, location, endian);
        }

        public uint ReadUInt32(int location, Endian endian)
        {
            return BinConverter.ToUInt32(buffer, location, endian);
        }

        public float ReadSingle(int location, Endian endian)
        {
            return BinConverter.ToSingle(buffer, location, endian);
        }

        public double ReadDouble(int location, Endian endian)
        {
            return BinConverter.ToDouble(buffer, location, endian);
        }

        // Methods to write primitive values into buffer

        public void WriteSByte(sbyte value, int location)
        {
            // -1 is stored as 0xFF.
            this[location] = (byte)value;
        }

        /// <summary>
        /// Location-based writes copy the converted bytes into the backing array. BlockCopy throws
        /// if the value would run past the array's end.
        /// </summary>
        public void WriteInt16(short value, int location)
        {
            BinConverter.WriteBytes(buffer, location, value, dataEndian);
        }

        public void WriteUInt16(ushort value, int location)
        {
            BinConverter.WriteBytes(buffer, location, value, dataEndian);
        }

        public void WriteInt32(int value, int location)
        {
            BinConverter.WriteBytes(buffer, location, value, dataEndian);
        }

        public void WriteUInt32(uint value, int location)
        {
            BinConverter.WriteBytes(buffer, location, value, dataEndian);
        }

        public void WriteSingle(float value, int location)
        {
            BinConverter.WriteBytes(buffer, location, value, dataEndian);
        }

        public void WriteDouble(double value, int location)
        {
            BinConverter.WriteBytes(buffer, location, value, dataEndian);
        }

        /// <summary>
        /// Explicit-order variants. The instance order is left unchanged.
        /// </summary>
        public void WriteInt16(short value, int location, Endian endian)
        {
            BinConverter.WriteBytes(buffer, location, value, endian);
        }

        public void WriteUInt16(ushort value, int location, Endian endian)
        {
            BinConverter.WriteBytes(buffer, location, value, endian);
        }

        public void WriteInt32(int value, int location, Endian endian)
        {
            BinConverter.WriteBytes(buffer, location, value, endian);
        }

        public void WriteUInt32(uint value, int location, Endian endian)
        {
            BinConverter.WriteBytes(buffer, location, value, endian);
        }

        public void WriteSingle(float value, int location, Endian endian)
        {
            BinConverter.WriteBytes(buffer, location, value, endian);
        }

        public void WriteDouble(double value, int location, Endian endian)
        {
            BinConverter.WriteBytes(buffer, location, value, endian);
        }

        /// <summary>
        /// Returns the backing array itself, so changes made through the result show up in this
        /// instance.
        /// </summary>
        public static explicit operator byte[](BinaryData data)
        {
            return data.Data;
        }
    }
}
