using System;
using System.IO;

namespace Brivizo
{
    /// <summary>
    /// Both helpers are obsolete bridges between plain streams and the program's binary data types;
    /// each checks the stream's concrete type first so memory-backed data can be reused instead of
    /// copied.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Writes binary data to the stream using functions provided by a BinaryStream.
        /// </summary>
        /// <param name="stream">The stream to write to. If this is a memory-backed stream it will be operated on directly.</param>
        [Obsolete("Instead of using this method create a BinDataStreamWriter from the stream and switch writing methods to accept IBinaryWriter")]
        public static void WriteBinaryData(this Stream stream, Action<IBinaryStream> writeFunc)
        {
            //If it is an internal stream
            var internalStream = stream as IBinaryStream;
            // A stream that already implements IBinaryStream is handed to writeFunc as is, so its
            // data is written in place with no intermediate buffer.
            if (internalStream != null)
            {
                //Operate on it directly
                writeFunc(internalStream);
                return;
            }

            // For any other stream, everything is first collected in a temporary BinaryStream and
            // written in one call, so nothing reaches the target stream if writeFunc throws.
            using (var bstream = new BinaryStream())
            {
                //Operate on regular stream
                writeFunc(bstream);

                //Transfer to actual stream
                var buffer = bstream.ToArray();
                stream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Converts a <see cref="System.IO.Stream"/> into BinaryData.
        /// </summary>
        /// <param name="stream">The stream to convert from. If this a memory-backed stream it will be converted as quickly as possible.</param>
        [Obsolete("Instead of using this method create a BinDataStreamReader from the stream and switch reading methods to accept IBinaryReader")]
        public static BinaryData ToBinaryData(this Stream stream)
        {
            //Account for several scenarios when converting the stream
            var internalStream = stream as IBinaryStream;
            // Both casts are taken up front; the IBinaryStream branch is tested first and returns,
            // so memoryStream is only consulted for a stream that is not an IBinaryStream.
            var memoryStream = stream as MemoryStream;

            if (internalStream != null)
            {
                //The stream is an internal stream backed with a BinaryData instance, fetch it and return a clone
                BinaryData buffer;

                try
                {
                    //Try to fetch the buffer
                    buffer = internalStream.GetBuffer();

                    //Check to see if the buffer is larger than the length apparently
                    if (buffer.Length != internalStream.SizeBytes)
                    {
                        // A buffer whose length differs from SizeBytes carries extra capacity
                        // beyond the data, so it is discarded and ToBinary is used instead.
                        buffer = null;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    //The stream doesn't support accessing this buffer directly
                    buffer = null;
                }

                //Output the found buffer if possible
                if (buffer != null)
                {
                    // This returns the stream's own buffer rather than a copy, so later writes to
                    // the stream can be seen through the result.
                    return buffer;
                }

                //If we couldn't fetch the buffer, or the size was miscalculated, convert the stream to BinaryData using the default means
                return internalStream.ToBinary();
            }

            //If the stream is a more basic memory-based stream try to access its underlying data buffer
            if (memoryStream != null)
            {
                byte[] buffer = null;
                BinaryData result;

                try
                {
                    //Try to fetch the buffer
                    buffer = memoryStream.GetBuffer();

                    //Check to see if the buffer is larger than the length apparently
                    if (buffer.Length != memoryStream.Length)
                    {
                        // GetBuffer returns the whole capacity, e.g. 256 bytes for a stream
                        // holding 100, so only an exact match is used directly.
                        buffer = null;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    //The stream wasn't publically viewable, use alternative duplication strategy
                    buffer = null;
                }

                result = new BinaryData();

                // ToArray copies just the first Length bytes, which works even when GetBuffer is
                // refused or the buffer is larger than the data.
                if (buffer == null)
                {
                    //Use alternative means of fetching the data
                    ((IBinaryDataDotNet)result).SetBuffer(memoryStream.ToArray());
                }
                else
                {
                    ((IBinaryDataDotNet)result).SetBuffer(buffer);
                }

                //Return the data
                return result;
            }

            //This stream is not a memory-backed stream and requires a deep-copy. Copy the stream's data to a buffered stream and then decompose it into an array
            return new BinaryData(ReadFully(stream));
        }

        /// <summary>
        /// Reads the contents of an entire stream into an array.
        /// </summary>
        /// <param name="input">The stream to read from.</param>
        /// <returns>An array containing the entire contents of the stream.</returns>
        private static byte[] ReadFully(Stream input)
        {
            // Reads continue until Read returns 0; a short read is not end of stream, so only the
            // bytes actually read are appended each pass.
            const int BufferSize = 16384;
            byte[] buffer = new byte[BufferSize];

            using (MemoryStream ms = new MemoryStream())
            {
                int read;

                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                // Reading starts at the stream's current position, so bytes before it are not
                // included; an empty or exhausted stream yields an empty array.
                return ms.ToArray();
            }
        }
    }
}
