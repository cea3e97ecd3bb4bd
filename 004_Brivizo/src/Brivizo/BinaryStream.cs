/*
 * Extends MemoryStream so callers can build streams over BinaryData, read and write through
 * BinaryData, and use int positions and lengths. The explicit IBinaryStream members forward to the
 * same base calls as the public ones. Contents leave the stream in one of two ways: ToBinary
 * copies only the used bytes, while GetBufferData hands out the whole backing array. Debugify
 * feeds the debugger display with the bytes shown as printable text.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace Brivizo
{
    [DebuggerDisplay("{Debugify()}")]
    public class BinaryStream : MemoryStream, IBinaryStream
    {
        public BinaryStream()
        {
        }
        
        public BinaryStream(Int32 capacity) : base(capacity)
        {
        }

        /// <summary>
        /// The stream wraps buffer.Data directly, so it cannot grow past that array's size. Passing
        /// true for publiclyVisible lets GetBuffer and GetBufferData work.
        /// </summary>
        public BinaryStream(BinaryData buffer) : base(buffer.Data, 0, buffer.Length, true, true)
        {
        }

        public BinaryStream(BinaryData buffer, bool writable) : base(buffer.Data, 0, buffer.Length, writable, true)
        {
        }

        public BinaryStream(BinaryData buffer, Int32 index, Int32 count) : base(buffer.Data, index, count, true, true)
        {
        }

        public BinaryStream(BinaryData buffer, Int32 index, Int32 count, bool writable) : base(buffer.Data, index, count, writable, true)
        {
        }

        /// <summary>
        /// With publiclyVisible false, GetBuffer throws, so GetBufferData fails and Debugify falls
        /// back to ToBinary.
        /// </summary>
        public BinaryStream(BinaryData buffer, Int32 index, Int32 count, bool writable, bool publiclyVisible) : base(buffer.Data, index, count, writable, publiclyVisible)
        {
        }

        public int Read(BinaryData buffer, int offset, int count)
        {
            return Read(buffer.Data, offset, count);
        }
        
        public void Write(BinaryData buffer, int offset, int count)
        {
            Write(buffer.Data, offset, count);
        }
        
        int IBinaryStream.ReadBinary(BinaryData buffer, int offset, int count)
        {
            return Read(buffer.Data, offset, count);
        }
        void IBinaryStream.WriteBinary(BinaryData buffer, int offset, int count)
        {
            Write(buffer.Data, offset, count); 
        }
        
        public int SeekTo(int offset, SeekOrigin origin)
        {
            // Maps the library's own SeekOrigin onto System.IO.SeekOrigin. Any unknown value seeks
            // from the start.
            switch (origin)
            {
                case SeekOrigin.Begin:
                    return (int)Seek(offset, System.IO.SeekOrigin.Begin);
                case SeekOrigin.Current:
                    return (int)Seek(offset, System.IO.SeekOrigin.Current);
                case SeekOrigin.End:
                    return (int)Seek(offset, System.IO.SeekOrigin.End);
                default:
                    return (int)Seek(offset, System.IO.SeekOrigin.Begin);
            }
        }

        public int Location
        {
            get
            {
                return (int)Position;
            }
        }

        public int SizeBytes
        {
            get
            {
                return (int)Length;
            }
        }
        
        public BinaryData ToBinary()
        {
            return new BinaryData(ToArray());
        }

        public BinaryData GetBufferData()
        {
            // GetBuffer returns the full backing array, which can be longer than SizeBytes.
            // Readers must bound themselves by SizeBytes, not by the array's length.
            var data = new BinaryData();
            ((IBinaryDataDotNet)data).SetBuffer(GetBuffer());
            return data;
        }

        BinaryData IBinaryStream.GetBuffer()
        {
            return GetBufferData();
        }

        /// <summary>
        /// For Debugging purposes
        /// </summary>
        string Debugify()
        {
            try
            {
                byte[] fakeout;
                try
                {
                    // Fails when the wrapped buffer is not publicly visible. ToBinary then
                    // supplies a copy of the used bytes.
                    fakeout = GetBuffer();
                }
                catch
                {
                    fakeout = ToBinary().Data;
                }

                System.Text.StringBuilder x = new System.Text.StringBuilder();
                for (int i = 0; i < Length; i++)
                {
                    // Bytes 32 to 126 are printable ASCII and are shown as they are; every other
                    // byte becomes a dot. For example, bytes 0x48 0x00 give "H.".
                    if (fakeout[i] >= 32 && fakeout[i] <= 126)
                    {
                        x.Append((char)fakeout[i]);
                    }
                    else
                    {
                        x.Append('.');
                    }
                }
                // Shows the type name followed by the text in parentheses. If anything fails, such
                // as reading Length on a closed stream, only the plain ToString is shown.
                return string.Format("{0}({1})", ToString(), x);
            }
            catch
            {
            }

            return ToString();
        }
    }

}
