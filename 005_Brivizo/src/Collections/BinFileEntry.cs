/*
 * Holds one named archive entry as an Offset/Size range within shared data, which may be
 * gzip-compressed. Read returns the range, or for a compressed entry inflates it once. Inflation
 * happens either synchronously through Decompress or incrementally through the Resumable from
 * CreateDecompressor. Either path stores the result, sets the decompressed flag and drops the
 * source reference, so Data then yields the inflated bytes.
 */
using Brivizo.Compression;

namespace Brivizo.Collections
{
    public class BinFileEntry
    {
        private BinaryData data;
        public readonly string Name;
        public readonly int Offset;
        public readonly int Size;
        public readonly bool Compressed;
        private BinaryData decompressedData;
        private bool decompressed;

        /// <summary>
        /// Before decompression this is the whole shared buffer that Offset and Size index into;
        /// afterwards it is the inflated entry alone.
        /// </summary>
        public BinaryData Data => data ?? decompressedData;

        /// <summary>
        /// An uncompressed entry covering all of Data (offset 0, size equal to Data.Length) returns
        /// Data itself; otherwise a slice is returned.
        /// </summary>
        public BinaryData Read()
        {
            if (Compressed)
            {
                if (!decompressed)
                    Decompress();
                return decompressedData;
            }
            else if (Offset != 0 || Size != Data.Length)
                return Data.Slice(Offset, Size);
            else return Data;
        }

        /// <summary>
        ///     Call to aynchronously decompress BinFileEntry data.
        /// </summary>
        public Resumable<GZip> CreateDecompressor()
        {
            if (decompressed)
                throw new BinFileDecompressionException("BinFileEntry was already decompressed");

            // Inflates the raw compressed range; FinishedDecompressing swaps in the result once
            // the resumable finishes.
            var decompressor = GZip.BeginInflate(Data, Offset, Size);
            decompressor.OnFinish += FinishedDecompressing;

            return decompressor;
        }

        private void FinishedDecompressing(Resumable<GZip> decompressor)
        {
            decompressedData = decompressor.Value.Result;
            decompressed = true;
            data = null;
        }

        public void Decompress()
        {
            if (decompressed)
                return;

            decompressedData = GZip.Inflate(Data, Offset, Size);
            decompressed = true;
            data = null;
        }

        public bool Decompressed => decompressed;

        public BinFileEntry(BinaryData data,
            string name, int offset, int size, bool compressed)
        {
            this.data = data;
            this.Name = name;
            this.Offset = offset;
            this.Size = size;
            this.Compressed = compressed;
        }

        public override string ToString()
        {
            return Compressed
                ? (Decompressed
                    ? $"[{base.ToString()}: {Name}, size: {Data.Length}, uncompressed]"
                    : $"[{base.ToString()}: {Name}, offset: {Offset}, size: {Size}, compressed]")
                : $"[{base.ToString()}: {Name}, offset: {Offset}, size: {Size}]";
        }
    }
}
