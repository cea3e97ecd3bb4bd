namespace Brivizo
{
    /// <summary>
    /// The interface used when wrapping a .NET binary buffer.
    /// </summary>
    public interface IBinaryDataDotNet
    {
        /// <summary>
        /// Gets the internal buffer.
        /// </summary>
        /// <remarks>In most cases, this will not be a copy of the underlying data; you must call Clone() first if you plan to write to that data.</remarks>
        byte[] Data { get; }

        /// <summary>
        /// Sets the internal buffer. This is useful if the buffer is dynamically resized.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        void SetBuffer(byte[] buffer);
    }
}
