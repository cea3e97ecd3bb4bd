/*
 * Decodes a PNG stream into PngData. It checks the eight-byte signature, reads the header chunk,
 * then loops over chunks until IEND, appending each IDAT payload to one in-memory stream because
 * the compressed data may be split across chunks. The joined data is inflated once. ReadImageData
 * then undoes the per-row filters, either straight through or pass by pass for interlaced images,
 * where each pass is unfiltered into its own buffer and then scattered into the full-size result.
 * Any exception other than PngFormatException is rethrown wrapped as one.
 */
using System;
using System.IO;
using Brivizo.Targa;
namespace Brivizo.Png {
    /// <summary>
    /// Utility for creating PngData instances.
    /// </summary>
    public static class PngImage {
        /// <summary>
        /// Reads the PNG data from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        /// <returns>The PngData read from the stream.</returns>
        public static PngData Read(Stream stream) {
            // PNG stores chunk lengths and header fields big-endian. The reader is disposed when
            // Read returns.
            using(BinDataStreamReader reader =
                new BinDataStreamReader(stream, Endian.BigEndian))
                return Read(reader);
        }
        /// <summary>
        /// Reads the PNG data from a reader.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        /// <returns>The PngData read from the reader.</returns>
        public static PngData Read(IBinaryReader reader) {
            PngData result = new PngData();
            Read(reader, result);
            return result;
        }
        /// <summary>
        /// Reads the PNG data from a reader.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        /// <param name="png">The data to update from the reader.</param>
        public static void Read(IBinaryReader reader, PngData png) {
            // This is checked before any byte is read, so the stream position is untouched when
            // decompression is unavailable.
            if (!PngDecompressor.IsAvailable) {
                throw new InvalidOperationException("Unable to load PNG file: " +
                    "PNG decompression not available");
            }
            try {
                // IsPng consumes the first eight bytes, so the header chunk read next starts right
                // after the signature.
                if (!IsPng(reader))
                    throw new PngFormatException(
                        "Stream was not a valid PNG file");

                // The header must be the first chunk. Any later IHDR reaches the duplicate case in
                // the switch below.
                HeaderChunk header = PngChunk.Read<HeaderChunk>(reader).Data;

                // Pixel formats whose numeric value falls in this inclusive range count as palette
                // based. Such images must give a PLTE chunk before the first IDAT.
                bool indexedColor = (int)header.PixelFormat >= 0x0301 &&
                    (int)header.PixelFormat <= 0x0308;

                Color[] palette = null;
                PngChunkType type;
                BinaryData deflated;
                // inflateStream collects the IDAT payloads in the order read. Its contents are
                // copied into deflated before the usings dispose it.
                using(BinaryStream inflateStream = new BinaryStream())
                using(BinDataStreamWriter writer = new BinDataStreamWriter(
                    inflateStream, Endian.LittleEndian)) {
                    // The loop handles at least one chunk after the header. It stops after
                    // processing IEND, which goes through the default case like any other
                    // ancillary chunk.
                    do {
                        int dataLen;
                        PngChunk.ReadChunkInfo(reader, out dataLen, out type);

                        if (indexedColor && type == PngChunkType.IDAT &&
                            palette == null) {
                            throw new PngFormatException(
                                "PNG image data chunk found before palette " +
                                "chunk in indexed color image");
                        }
                        switch (type) {
                            case PngChunkType.IHDR:
                                throw new PngFormatException(
                                    "Unexpected duplicate header chunk " +
                                    "in PNG image");
                            case PngChunkType.PLTE:
                                palette = ReadPaletteChunk(reader, dataLen, type);
                                break;
                            case PngChunkType.IDAT:
                                ReadImageDataChunk(reader, dataLen, type, writer);
                                break;
                            default:
                                // Chunks with no handler here, IEND included, are still read
                                // through so that the loop can move on to the next chunk.
                                PngChunk.Read<AncillaryChunk>(reader, dataLen, type);
                                break;
                        }
                    } while (type != PngChunkType.IEND);
                    deflated = inflateStream.ToBinary();
                }

                // Decompression runs once over the whole joined stream, not per chunk.
                BinaryData inflated = PngDecompressor.Inflate(deflated);
                BinaryData imageData = ReadImageData(inflated, header);

                PngData.Create(png, header.PixelFormat, header.Width, header.Height, palette, imageData);
            } catch (PngFormatException) {
                throw;
            } catch (Exception ex) {
                throw new PngFormatException(
                    "Unable to load PNG file: " + ex.Message, ex);
            }
        }
        private static void OutputTemp(string file, PngPixelFormat format, int width, int height, BinaryData result) {
            int scanByteSize = format.GetScanlineByteSize(width);
            CanvasPixelData data = new CanvasPixelData(width, height);
            for (int y = 0; y < height; y++) {
                int scanOffset = y * scanByteSize;
                for (int x = 0; x < width; x++) {
                    data[x, y, 0] = result[scanOffset];
                    data[x, y, 1] = result[scanOffset + 1];
                    data[x, y, 2] = result[scanOffset + 2];
                    data[x, y, 3] = result[scanOffset + 3];
                    scanOffset += 4;
                }
            }
            using (FileStream fs = new FileStream(file, FileMode.Create)) {
                TargaImage.SaveToStream(data, fs, TGADataType.RGB);
            }
        }
        private static BinaryData ReadImageData(BinaryData data, HeaderChunk header) {
            // Zero or negative sizes are rejected before any size arithmetic.
            if (header.Width <= 0 || header.Height <= 0)
                throw new PngFormatException("Invalid PNG image dimensions");
            int imageScanByteSize = header.PixelFormat.GetScanlineByteSize(header.Width);
            // This is an early check: the inflated data must hold at least Height full rows, even
            // before filter bytes are counted. The long cast keeps the product from overflowing
            // int.
            if (imageScanByteSize <= 0 ||
                (long)header.Height * imageScanByteSize > data.Length)
                throw new PngFormatException(
                    "PNG image data is too short for the image dimensions");
            switch (header.Interlace) {
                case PngInterlaceMethod.None:
                    int nextIndex;
                    return ReadImageData(data, 0, header.PixelFormat,
                        header.Width, header.Height, out nextIndex);
                case PngInterlaceMethod.Interlaced:
                    return ReadImageDataInterlaced(data, header);
            }
            throw new PngFormatException(String.Format(
                "Unknown PNG interlace method {0}",
                header.Interlace.GetName()));
        }
        private static BinaryData ReadImageDataInterlaced(BinaryData data, HeaderChunk header) {
            // Each pass's ReadImageData call advances dataOffset, so the passes are read back to
            // back from the one inflated buffer.
            int dataOffset = 0;
            int scanByteSize = header.PixelFormat.GetScanlineByteSize(header.Width);
            // Holds the full unfiltered image as Height rows of scanByteSize bytes, with no filter
            // bytes.
            BinaryData result = new BinaryData(header.Height * scanByteSize);

            int bitsPerPixel = header.PixelFormat.GetBitsPerPixel();
            // This is zero for formats with fewer than eight bits per pixel, which selects the
            // bit-level branch below.
            int bytesPerPixel = bitsPerPixel / 8;

            for (int pass = 0; pass < 7; pass++) {
                int passWidth = Adam7.GetPassWidth(pass, header.Width);
                int passHeight = Adam7.GetPassHeight(pass, header.Height);
                // A pass with no columns or no rows has no bytes in the data. It is skipped
                // without moving dataOffset.
                if (passWidth <= 0 || passHeight <= 0)
                    continue;

                // Each pass is unfiltered into its own buffer. So the first row of every pass has
                // no previous row for the Up, Average and Paeth filters.
                BinaryData passData = ReadImageData(data, dataOffset,
                    header.PixelFormat, passWidth, passHeight,
                    out dataOffset);

                if (bytesPerPixel > 0) {
                    int stepX = Adam7.GetPassStepX(pass);
                    int stepY = Adam7.GetPassStepY(pass);
                    int offsetX = Adam7.GetPassOffsetX(pass);
                    int offsetY = Adam7.GetPassOffsetY(pass);

                    // These are the bytes to skip after copying one pixel, to reach this pass's
                    // next pixel in the same image row. For example, with 3 bytes per pixel and
                    // stepX 8, each pixel copies 3 bytes and then skips 21, landing 24 bytes (8
                    // pixels) to the right.
                    int nextScanByteOffset =
                        ((stepX - 1) * bytesPerPixel);
                    int srcOffset = 0;
                    for (int py = 0; py < passHeight; py++) {
                        // Pass row py lands on image row py*stepY+offsetY. For example, stepY 8,
                        // offsetY 4 and py 2 give row 20.
                        int resultOffset = ((py * stepY) + offsetY) * scanByteSize;
                        resultOffset += offsetX * bytesPerPixel;

                        for (int px = 0; px < passWidth; px++) {
                            // srcOffset is never reset per row, so passData is walked straight
                            // through from start to end.
                            int end = srcOffset + bytesPerPixel;
                            for (; srcOffset < end; srcOffset++) {
                                result[resultOffset] = passData[srcOffset];
                                resultOffset++;
                            }
                            resultOffset += nextScanByteOffset;
                        }
                    }
                }
                else {
                    // Sub-byte image data
                    int stepX = Adam7.GetPassStepX(pass);
                    int stepY = Adam7.GetPassStepY(pass);
                    int offsetX = Adam7.GetPassOffsetX(pass);
                    int offsetY = Adam7.GetPassOffsetY(pass);

                    // The source row start advances by the pass's own scanline size, because a
                    // sub-byte row can end partway through a byte.
                    int passScanByteSize = header.PixelFormat.GetScanlineByteSize(passWidth);

                    int passScanOffset = 0;

                    int resultScanOffset = offsetY * scanByteSize;
                    int resultScanInc = stepY * scanByteSize;

                    int mask, shift;
                    // shift equals the bit width of one pixel, so every bit offset below moves one
                    // pixel at a time. Any other width under eight throws.
                    if (bitsPerPixel == 4) {
                        mask = 0x0F;
                        shift = 4;

                    } else if (bitsPerPixel == 2) {
                        mask = 0x03;
                        shift = 2;
                    }
                    else if (bitsPerPixel == 1) {
                        mask = 0x01;
                        shift = 1;
                    }
                    else {
                        throw new PngFormatException("Bad PNG bits per pixel " + bitsPerPixel.ToStringInvariant());
                    }

                    // For example, 2 bits per pixel, passWidth 5, stepX 4 and offsetX 2 give
                    // srcBitOffsetMax 10, a destination step of 8 bits, and a first destination
                    // bit offset of 4.
                    int srcBitOffsetMax = passWidth * shift;
                    int dstBitOffsetInc = stepX * shift;
                    for (int py = 0; py < passHeight; py++)
                    {
                        int srcBitOffset = 0;
                        int dstBitOffset = offsetX * shift;
                        while (srcBitOffset < srcBitOffsetMax)
                        {
                            // srcBitOffset steps one pixel along the pass row, while dstBitOffset
                            // steps stepX pixels along the image row.
                            SetPixelBits(passData, srcBitOffset, passScanOffset,
                                result, dstBitOffset, resultScanOffset,
                                bitsPerPixel, mask);
                            srcBitOffset += shift;
                            dstBitOffset += dstBitOffsetInc;
                        }
                        passScanOffset += passScanByteSize;
                        resultScanOffset += resultScanInc;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Bit offsets are split into a byte index and a bit position within that byte. For
        /// example, srcbits 13 gives byte 1 of the row, bit 5 from the high end. The value is ORed
        /// into dest, so bits already set there stay set.
        /// </summary>
        private static void SetPixelBits(BinaryData source, int srcbits,
            int srcScanStart, BinaryData dest, int dstbits, int dstScanStart,
            int bpp, int mask) {

            // Extract bits
            int srcshift = 8 - bpp - (srcbits % 8);
            // srcshift is the right shift that brings the pixel down to the low bits. With bpp 2
            // and srcbits 6 it is 0, giving the lowest two bits of byte 0. With srcbits 0 it is 6,
            // giving the top two bits.
            int srcindex = srcScanStart + (srcbits / 8);
            int extract = (mask << srcshift);
            int desc = ((source[srcindex] & extract) >> srcshift);

            // Save bits
            int dstshift = 8 - bpp - (dstbits % 8);
            int dstindex = dstScanStart + (dstbits / 8);
            // dstshift places the extracted value in its destination slot the same way, computed
            // from dstbits.
            dest[dstindex] = (byte)(dest[dstindex] | (desc << dstshift));
        }
        private static BinaryData ReadImageData(BinaryData data,
            int dataOffset, PngPixelFormat format, int width, int height,
            out int dataOffsetResult) {

            int scanByteSize = format.GetScanlineByteSize(width);

            // Each row needs one filter-type byte plus scanByteSize data bytes, all after
            // dataOffset. For example, scanByteSize 40 and height 3 need 123 bytes. The long
            // arithmetic keeps the product from overflowing.
            if (scanByteSize <= 0 || dataOffset < 0 ||
                (long)height * (scanByteSize + 1L) > (long)data.Length - dataOffset)
                throw new PngFormatException(
                    "PNG image data is too short for the image dimensions");

            BinaryData result = new BinaryData(height * scanByteSize);
            int resultOffset = 0;
            for (int y = 0; y < height; y++) {
                // The first byte of each row selects how the rest of that row was filtered.
                PngScanlineFilter filter = (PngScanlineFilter)data[dataOffset];
                dataOffset++;

                // FilterScanline returns the offset just past the row it consumed, which is where
                // the next row's filter byte sits.
                dataOffset = FilterScanline(data, dataOffset, result,
                    resultOffset, filter, scanByteSize, format);
                resultOffset += scanByteSize;
            }
            // This is handed back so that the next interlaced pass continues from here.
            dataOffsetResult = dataOffset;
            return result;
        }
        private static int FilterScanline(BinaryData data, int src,
            BinaryData result, int dst, PngScanlineFilter filter, int bytes,
            PngPixelFormat format) {

            // Each filter adds a predictor to the stored byte. Predictors come from result, the
            // bytes already reconstructed, never from the filtered input. dst - bytes is the same
            // column one row earlier in this buffer.
            switch (filter) {
                case PngScanlineFilter.None:
                    for (int x = 0; x < bytes; x++) {
                        result[dst] = data[src];
                        src++;
                        dst++;
                    }
                break;
                case PngScanlineFilter.Sub: {
                    // Sub uses the byte GetFilterBpp positions earlier in the same row as
                    // predictor, or 0 for the first bpp bytes of the row.
                    int bpp = format.GetFilterBpp();
                    for (int x = 0; x < bytes; x++) {
                        int left;
                        if (x < bpp)
                            left = 0;
                        else
                            left = result[dst - bpp];
                        result[dst] = Cast.ToByte(data[src] + left);
                        src++;
                        dst++;
                    }
                }
                break;
                case PngScanlineFilter.Up: {
                    // This is negative only for the first row of the buffer, whose bytes are then
                    // copied as if unfiltered.
                    int upOffset = dst - bytes;
                    if (upOffset < 0) {
                        // No previous scanline
                        for (int x = 0; x < bytes; x++) {
                            result[dst] = data[src];
                            src++;
                            dst++;
                        }
                    }
                    else {
                        for (int x = 0; x < bytes; x++) {
                            result[dst] = Cast.ToByte(data[src] + result[upOffset]);
                            src++;
                            dst++;
                            upOffset++;
                        }
                    }
                }
                break;
                case PngScanlineFilter.Average: {
                    int bpp = format.GetFilterBpp();
                    int upOffset = dst - bytes;
                    // With no row above, Average uses only half of left, converted with
                    // Cast.ToInt, as the predictor.
                    if (upOffset < 0) {
                        // No previous scanline
                        for (int x = 0; x < bytes; x++) {
                            int left;
                            if (x < bpp)
                                left = 0;
                            else
                                left = result[dst - bpp];
                            result[dst] = Cast.ToByte(data[src] + Cast.ToInt((double)left / 2));
                            src++;
                            dst++;
                            upOffset++;
                        }
                    } else {
                        for (int x = 0; x < bytes; x++) {
                            int left;
                            if (x < bpp)
                                left = 0;
                            else
                                left = result[dst - bpp];
                            // The predictor is half the sum of left and above, converted back to
                            // int before it is added.
                            result[dst] = Cast.ToByte
                                (data[src] + Cast.ToInt((double)(left + result[upOffset]) / 2));
                            src++;
                            dst++;
                            upOffset++;
                        }
                    }
                }
                break;
                default: {
                    // This is the Paeth predictor. On the first row of the buffer, above and
                    // upperLeft are missing, so it falls back to left alone, the same as Sub.
                    int bpp = format.GetFilterBpp();
                    int upOffset = dst - bytes;
                    if (upOffset < 0) {
                        // No previous scanline
                        for (int x = 0; x < bytes; x++) {
                            int left;
                            if (x < bpp)
                                left = 0;
                            else
                                left = result[dst - bpp];
                            result[dst] = Cast.ToByte(data[src] + left);
                            src++;
                            dst++;
                            upOffset++;
                        }
                    }
                    else {
                        for (int x = 0; x < bytes; x++) {
                            int left;
                            if (x < bpp)
                                left = 0;
                            else
                                left = result[dst - bpp];
                            byte above = result[upOffset];
                            int upperLeft;
                            // upperLeft is zero over the same first bpp bytes where left is zero.
                            if (x < bpp)
                                upperLeft = 0;
                            else
                                upperLeft = result[upOffset - bpp];

                            // from http://www.w3.org/TR/PNG-Filters.html#D-Paeth-an-example
                            int p = left + above - upperLeft;
                            int pleft = Math.Abs(p - left);
                            int pabove = Math.Abs(p - above);
                            int pupleft = Math.Abs(p - upperLeft);

                            // Choose left, above, or upleft paeth predictor depending on pixel values
                            int paeth;
                            // Ties favour left, then above. For example, left 10, above 20 and
                            // upperLeft 15 give p 15 and distances 5, 5 and 0, so upperLeft wins.
                            // With all three equal to 5, every distance is 0 and left is chosen.
                            if (pleft <= pabove && pleft <= pupleft)
                                paeth = left;
                            else if (pabove <= pupleft)
                                paeth = above;
                            else
                                paeth = upperLeft;

                            result[dst] = Cast.ToByte(data[src] + paeth);

                            src++;
                            dst++;
                            upOffset++;
                        }
                    }
                }
                break;
            }

            // This is the offset just past the filtered bytes this row consumed.
            return src;
        }
        private static Color[] ReadPaletteChunk(IBinaryReader reader, int dataLen, PngChunkType type) {
            // The chunk is read through, and an empty, non-null array comes back. That non-null
            // value is what lets the palette-before-IDAT check in Read pass for indexed images.
            PngChunk.Read<AncillaryChunk>(reader, dataLen, type);
            return new Color[0];
        }
        private static void ReadImageDataChunk(IBinaryReader reader, int dataLen, PngChunkType type, IBinaryWriter writer) {
            // This is a weird one.  Multiple image data sections are treated as one data stream, so we need
            // to take what we read from the stream and just drop it somewhere temporarily until we've got the
            // complete deflated stream.
            ImgDatChunk chunk = new ImgDatChunk(writer);
            PngChunk.Read<ImgDatChunk>(reader, chunk, dataLen, type);
        }
        /// <summary>
        /// Check if the passed stream contains a valid PNG file.
        /// </summary>
        /// <param name="stream">The stream to check.</param>
        /// <param name="leaveOpen">Whether to leave the stream open after checking.</param>
        /// <returns>whether the stream contains a valid PNG file or not.</returns>
        public static bool IsPng(Stream stream, bool leaveOpen) {
            // leaveOpen is handed to the reader, and the reader is disposed as soon as the check
            // returns.
            using (BinDataStreamReader reader =
                new BinDataStreamReader(stream, Endian.BigEndian, leaveOpen))
                return IsPng(reader);
        }
        /// <summary>
        /// Check if the passed reader contains a valid PNG file.
        /// </summary>
        /// <param name="reader">The reader to check.</param>
        /// <returns>whether the reader contains a valid PNG file or not.</returns>
        public static bool IsPng(IBinaryReader reader) {
            // Reads exactly eight bytes and advances the reader. Read depends on this so that its
            // next read starts at the header chunk.
            return IsPng(reader.ReadData(8), 0);
        }
        /// <summary>
        /// Check if the passed data is a valid PNG file.
        /// </summary>
        /// <param name="data">The data to check.</param>
        /// <param name="index">The index to begin checking from.</param>
        /// <returns>whether the data checked preceeded a valid PNG file or not.</returns>
        public static bool IsPng(BinaryData data, int index = 0) {
            // Null data, or fewer than eight bytes from index onward, returns false instead of
            // throwing.
            if (data == null || (data.Length < (index + 8)))
                return false;

            // All eight bytes must match the fixed PNG signature in order.
            return data[index] == 137 && data[index + 1] == 80 && data[index + 2] == 78 &&
                data[index + 3] == 71 && data[index + 4] == 13 && data[index + 5] == 10 &&
                data[index + 6] == 26 && data[index + 7] == 10;
        }
    }
}
