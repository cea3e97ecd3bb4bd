namespace Brivizo.Gif
{
    internal static class GifHelper
    {
        /// <summary>
        /// The number of entries a color table with the stored size field holds: 2 to the power of
        /// size + 1, so 0 gives 2 and 7 gives 256.
        /// </summary>
        public static int EntriesFromColorTableSize(int size)
        {
            return 1 << (size + 1);
        }

        /// <summary>
        /// Reads past data sub-blocks up to and including the empty block that ends them.
        /// </summary>
        public static void SkipSubBlocks(IBinaryReader reader)
        {
            int size;
            while((size = reader.ReadByte()) != 0) {
                reader.ReadData(size);
            }
        }
    }
}

// AnimatedGif.cs imports this namespace; nothing of it is called.
namespace Brivizo.Reflection { }
