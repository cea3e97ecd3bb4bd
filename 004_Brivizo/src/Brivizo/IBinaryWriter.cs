using System;
using System.IO;

namespace Brivizo
{
    /// <summary>
    /// Defines a wrapper to write binary data.
    /// </summary>
    public interface IBinaryWriter : IDisposable
    {
        #region Default member-function access
        /// <summary>
        /// Writes bytes from a buffer.
        /// </summary>
        /// <param name="buffer">The buffer to read bytes from.</param>
        /// <param name="offset">The zero-based offset of the buffer.</param>
        /// <param name="count">The number of bytes in the buffer from the offset to read.</param>
        void Write(BinaryData buffer, int offset, int count);
        /// <summary>
        /// Same contract as the BinaryData overload, for a plain byte array.
        /// </summary>
        void Write(byte[] data, int offset, int count);
        void Write(BinaryData data);
        void Write(byte[] data);
        /// <summary>
        /// Writes one byte, matching IBinaryReader.ReadBool.
        /// </summary>
        void WriteBool(bool value);
        void WriteByte(byte value);
        void WriteSByte(sbyte value);
        /// <summary>
        /// Overloads without an Endian argument use DefaultEndian.
        /// </summary>
        void WriteDouble(double value);
        void WriteDouble(double value, Endian endian);
        void WriteInt16(short value);
        void WriteInt16(short value, Endian endian);
        void WriteInt32(int value);
        void WriteInt32(int value, Endian endian);
        void WriteSingle(float value);
        void WriteSingle(float value, Endian endian);
        void WriteUInt16(ushort value);
        void WriteUInt16(ushort value, Endian endian);
        void WriteUInt32(uint value);
        void WriteUInt32(uint value, Endian endian);
        /// <summary>
        /// Pairs with IBinaryReader.ReadString, where allowNull turns a zero length back into null,
        /// so both sides must agree on allowNull.
        /// </summary>
        void WriteString(string value, bool allowNull = false);
        #endregion

        /// <summary>
        /// Commits all pending writes to the underlying stream and closes that stream.
        /// </summary>
        void Close();

        /// <summary>
        /// Gets or sets the default endianness.
        /// </summary>
        /// <value>
        /// The endian.
        /// </value>
        Endian DefaultEndian { get; set; }

        /// <summary>
        /// Gets the stream.
        /// </summary>
        Stream Stream { get; }
    }
}
