namespace Brivizo.Gif
{
    /// <summary>
    /// Decodes the variable-length LZW of GIF image data.
    /// </summary>
    internal static class GifLZW
    {
        /// <summary>
        /// Codes are at most 12 bits, so the string table holds 4096 entries.
        /// </summary>
        const int MaxCodeBits = 12;
        const int MaxCodes = 1 << MaxCodeBits;

        /// <summary>
        /// Reads a frame's image data: the minimum code size, then data sub-blocks up to and
        /// including the empty block that ends them. Returns one color index per pixel, width *
        /// height of them in the order they are stored, so an interlaced image comes out in its
        /// passes. Pixels past the end of the data stay 0, and codes past the last pixel are
        /// dropped.
        /// </summary>
        /// <exception cref="GifFormatException">The code size or a code is invalid.</exception>
        public static BinaryData Inflate(IBinaryReader reader, int width, int height)
        {
            int minCodeSize = reader.ReadByte();
            if(minCodeSize < 1 || minCodeSize >= MaxCodeBits) {
                throw new GifFormatException("Invalid LZW minimum code size " + minCodeSize + ".");
            }

            var output = new BinaryData(width * height);
            var pixels = ((IBinaryDataDotNet)output).Data;
            int written = 0;

            int clearCode = 1 << minCodeSize;
            int endCode = clearCode + 1;
            int codeSize = minCodeSize + 1;
            int nextCode = clearCode + 2;
            int prevCode = -1;
            byte firstByte = 0;

            // entry i is the string of entry prefix[i] followed by suffix[i]; entries below the
            // clear code are single indices
            var prefix = new short[MaxCodes];
            var suffix = new byte[MaxCodes];
            var stack = new byte[MaxCodes + 1];
            for(int i = 0; i < clearCode; i++) {
                suffix[i] = (byte)i;
            }

            int bits = 0;
            int bitCount = 0;
            bool ended = false;
            int blockSize;
            while((blockSize = reader.ReadByte()) != 0) {
                var block = ((IBinaryDataDotNet)reader.ReadData(blockSize)).Data;
                for(int n = 0; n < blockSize && !ended; n++) {
                    // codes are packed starting at the least significant bit
                    bits |= block[n] << bitCount;
                    bitCount += 8;

                    while(bitCount >= codeSize) {
                        int code = bits & ((1 << codeSize) - 1);
                        bits >>= codeSize;
                        bitCount -= codeSize;

                        if(code == clearCode) {
                            codeSize = minCodeSize + 1;
                            nextCode = clearCode + 2;
                            prevCode = -1;
                            continue;
                        }
                        if(code == endCode) {
                            ended = true;
                            break;
                        }
                        if(prevCode == -1) {
                            if(code > clearCode) {
                                throw new GifFormatException("LZW code " + code + " follows a clear code.");
                            }
                            if(written < pixels.Length) {
                                pixels[written++] = (byte)code;
                            }
                            firstByte = (byte)code;
                            prevCode = code;
                            continue;
                        }

                        int top = 0;
                        int current = code;
                        if(code >= nextCode) {
                            // the one code not yet in the table: the previous string and its own first index
                            if(code > nextCode) {
                                throw new GifFormatException("LZW code " + code + " is not in the table.");
                            }
                            stack[top++] = firstByte;
                            current = prevCode;
                        }
                        while(current >= clearCode) {
                            stack[top++] = suffix[current];
                            current = prefix[current];
                        }
                        firstByte = (byte)current;
                        stack[top++] = firstByte;
                        while(top > 0 && written < pixels.Length) {
                            pixels[written++] = stack[--top];
                        }

                        if(nextCode < MaxCodes) {
                            prefix[nextCode] = (short)prevCode;
                            suffix[nextCode] = firstByte;
                            nextCode++;
                            if(nextCode == (1 << codeSize) && codeSize < MaxCodeBits) {
                                codeSize++;
                            }
                        }
                        prevCode = code;
                    }
                }
            }
            return output;
        }
    }
}
