/*
 * Exposes a BinaryData's backing array as a MemoryStream without copying it. Stream writes
 * therefore change the BinaryData, and the stream cannot grow past the array's size. The
 * BinaryData overloads of Read and Write pass its array to the byte-array versions. ToBinary
 * copies the stream's contents into a new BinaryData.
 */
using System.IO;

namespace Brivizo
{
    public class BinaryStream : MemoryStream
    {
        public BinaryStream(BinaryData buffer) : base(buffer.Data)
        {
        }

        public BinaryStream(BinaryData buffer, bool writable) : base(buffer.Data, writable)
        {
        }

        public BinaryStream(BinaryData buffer, int index, int count) : base(buffer.Data, index, count)
        {
        }

        public BinaryStream(BinaryData buffer, int index, int count, bool writable) : base(buffer.Data, index, count, writable)
        {
        }

        public BinaryStream(BinaryData buffer, int index, int count, bool writable, bool publiclyVisible) : base(buffer.Data, index, count, writable, publiclyVisible)
        {
        }

        public virtual int Read(BinaryData buffer, int offset, int count)
        {
            return Read(buffer.Data, offset, count);
        }

        public virtual void Write(BinaryData buffer, int offset, int count)
        {
            Write(buffer.Data, offset, count);
        }

        public virtual BinaryData ToBinary()
        {
            return new BinaryData(ToArray());
        }
    }
}
