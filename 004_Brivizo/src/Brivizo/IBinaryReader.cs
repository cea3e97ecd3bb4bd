using System;
using System.IO;

namespace Brivizo
{
    /// <summary>
    /// Represents an interface for reading structured binary data.
    /// </summary>
   public interface IBinaryReader : IDisposable
    {
        #region Default member-function access

        /// <summary>
        /// Reads a specified number of bytes into an existing buffer.
        /// </summary>
        /// <param name="buffer">The buffer to read into.</param>
        /// <param name="offset">The zero-based offset to write to.</param>
        /// <param name="count">The number of bytes to write.</param>
        /// <returns>The number of bytes read.</returns>
            int Read(BinaryData buffer, int offset, int count);
        /// <summary>
        /// Same contract as the BinaryData overload above, for a plain byte array: bytes are stored
        /// into buffer starting at offset, count is how many to read, and the returned value is how
        /// many were actually read. Callers that need exactly count bytes should compare the result
        /// against count.
        /// </summary>
        int Read(byte[] buffer, int offset, int count);
        /// <summary>
        /// Reads a specified number of bytes into a new buffer.
        /// </summary>
        /// <param name="count">The number of bytes to read.</param>
        /// <returns>The new buffer.</returns>
        BinaryData ReadData(int count);

        /// <summary>
        /// Reads a boolean value stored in one byte.
        /// </summary>
        /// <returns></returns>
        bool ReadBool();

        /// <summary>
        /// Reads a single 8-bit unsigned integer.
        /// </summary>
        /// <returns>The byte.</returns>
        byte ReadByte();

        /// <summary>
        /// Reads a single 8-bit signed integer.
        /// </summary>
        /// <returns>The signed byte.</returns>
        sbyte ReadSByte();

        /// <summary>
        /// Reads a 64-bit float using the default endian of this reader.
        /// </summary>
        /// <returns></returns>
        double ReadDouble();

        /// <summary>
        /// Reads a 64-bit float with the specified endian.
        /// </summary>
        /// <returns></returns>
        double ReadDouble(Endian endian);

        /// <summary>
        /// Reads a 16-bit signed integer using the default endian.
        /// </summary>
        /// <returns>The 16-bit integer.</returns>
        short ReadInt16();

        /// <summary>
        /// Reads a 16-bit signed integer with the specified endian.
        /// </summary>
        /// <param name="endian">The endian.</param>
        /// <returns>The 16-bit integer.</returns>
        short ReadInt16(Endian endian);

        /// <summary>
        /// Reads a 32-bit signed integer with the default endian.
        /// </summary>
        /// <returns>The 32-bit integer.</returns>
        int ReadInt32();

        /// <summary>
        /// Reads a 32-bit signed integer with the specified endian.
        /// </summary>
        /// <param name="endian">The endian.</param>
        /// <returns>The 32-bit integer.</returns>
        int ReadInt32(Endian endian);

        /// <summary>
        /// Reads a single-precision float assuming the available default endianness.
        /// </summary>
        /// <returns>The float.</returns>
        float ReadSingle();

        /// <summary>
        /// Reads a single-precision float with the specified endianness.
        /// </summary>
        /// <returns></returns>
        float ReadSingle(Endian endian);

        /// <summary>
        /// Reads a 16-bit unsigned integer using the default endian.
        /// </summary>
        /// <returns>The 16-bit integer.</returns>
        ushort ReadUInt16();

        /// <summary>
        /// Reads a 16-bit unsigned integer with the specified endian.
        /// </summary>
        /// <param name="endian">The endian.</param>
        /// <returns>The 16-bit integer.</returns>
        ushort ReadUInt16(Endian endian);

        /// <summary>
        /// Reads a 32-bit unsigned integer using the default endian.
        /// </summary>
        /// <returns>The 32-bit integer.</returns>
        uint ReadUInt32();

        /// <summary>
        /// Reads a 32-bit unsigned integer with the specified endian.
        /// </summary>
        /// <param name="endian">The endian.</param>
        /// <returns>The 32-bit integer.</returns>
        uint ReadUInt32(Endian endian);

        /// <summary>
        /// Reads a string using the default encoding.
        /// </summary>
        /// <param name="allowNull">If this value is true, reading a length of 0 will result in null.</param>
        /// <returns>The string.</returns>
        string ReadString(bool allowNull = false);
        #endregion

        /// <summary>
        /// Releases the reader and closes the underlying stream.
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
        /// Starting from the current file position, advances the file pointer by (count).
        /// </summary>
        /// <param name="count">The number of bytes to skip.</param>
        void Skip(int count);

        /// <summary>
        /// Gets the backing stream.
        /// </summary>
        Stream Stream { get; }
    }
}
