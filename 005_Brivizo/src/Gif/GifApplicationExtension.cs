using System.Text;

namespace Brivizo.Gif
{
    /// <summary>
    /// An application's own data. The looping extension ("NETSCAPE2.0" or "ANIMEXTS1.0") holds
    /// how often the animation repeats.
    /// </summary>
    internal class GifApplicationExtension
    {
        /// <summary>
        /// How often the animation repeats; 0 means without end.
        /// </summary>
        public int RepeatCount { get; private set; }

        /// <summary>
        /// Reads the extension after its label (0xFF), up to and including its block terminator.
        /// </summary>
        public GifApplicationExtension(IBinaryReader reader)
        {
            var size = reader.ReadByte();
            var id = Encoding.ASCII.GetString(((IBinaryDataDotNet)reader.ReadData(size)).Data);
            bool looping = id == "NETSCAPE2.0" || id == "ANIMEXTS1.0";

            int blockSize;
            while((blockSize = reader.ReadByte()) != 0) {
                var block = ((IBinaryDataDotNet)reader.ReadData(blockSize)).Data;
                // sub-block 1 is the loop count, a little-endian 16-bit number
                if(looping && blockSize >= 3 && block[0] == 1) {
                    RepeatCount = block[1] | (block[2] << 8);
                }
            }
        }
    }
}
