using System;
using System.IO;

namespace Brivizo
{
    /// <summary>
    /// Represents a stream of bytes, usable for either reading or writing.
    /// </summary>
    public interface IBinaryStream : IDisposable
    {
        /// <summary>
        /// Returns a CLONED buffer of this data.
        /// </summary>
        /// <returns></returns>
        BinaryData ToBinary();

        /// <summary>
        /// Reads data in bytes into the specified buffer, starting from the offset.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        /// <returns>The number of bytes copied into the buffer.</returns>
        int ReadBinary(BinaryData buffer, int offset, int count);

        /// <summary>
        /// Writes data in bytes from the buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        void WriteBinary(BinaryData buffer, int offset, int count);

        /// <summary>
        /// Sets the position of this array.
        /// </summary>
        /// <param name="offset">The new position.</param>
        /// <param name="origin">The origin.</param>
        /// <returns></returns>
        int SeekTo(int offset, SeekOrigin origin);

        /// <summary>
        /// Commits all buffered data to its target.
        /// </summary>
        void Flush();

        /// <summary>
        /// Closes the underlying stream.
        /// </summary>
        void Close();

        /// <summary>
        /// Gets the buffer.
        /// </summary>
        /// <returns></returns>
        BinaryData GetBuffer();

        /// <summary>
        /// Gets a value indicating the position in bytes where the reader will continue.
        /// </summary>
        int Location { get; }

        /// <summary>
        /// Gets a value indicating the size in bytes of this array.
        /// </summary>
        int SizeBytes { get; }
    }
}
