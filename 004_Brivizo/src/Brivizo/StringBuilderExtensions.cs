/*
 * Appends uppercase hexadecimal text to a StringBuilder, two characters per byte, from a single
 * byte or from a range of a BinaryData, a byte array or a ByteArray. Each hex method fills a
 * per-thread reusable char buffer obtained from GetChars and then appends only the prefix it
 * filled, so no intermediate string is built. That buffer is shared by every hex call on the same
 * thread and is overwritten by each one; it grows when a larger request arrives and never shrinks.
 * The AppendChars methods only forward to StringBuilder.Append.
 */
using System;

namespace Brivizo
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy, starting as null, so calls on different
        /// threads never write into the same buffer; a field initializer would run only once and
        /// leave other threads null, which is why GetChars checks for null.
        /// </summary>
        [ThreadStatic]
        private static char[] chars;
        
        /// <summary>
        /// Returns the cached buffer when it is at least count long, otherwise allocates exactly
        /// count chars and caches that; for example requests of 2, then 10, then 4 allocate 2, then
        /// 10, then reuse the 10. Contents are never cleared, so callers must write every index
        /// they later append.
        /// </summary>
        private static char[] GetChars(int count)
        {
            if(chars != null && chars.Length >= count) return chars;
            // The previous array is dropped here, so a caller must not keep a reference to an
            // older buffer across another GetChars call on the same thread.
            chars = new char[count];
            return chars;
        }

        /// <summary>
        /// Writes the high nibble then the low nibble; for 0x3C, num &amp; 0xf0 is 0x30 giving '3'
        /// and num &amp; 0x0f is 0x0C giving 'C', so "3C" is appended. The output is always exactly
        /// two uppercase characters.
        /// </summary>
        public static void AppendHex(this System.Text.StringBuilder str, byte value)
        {
            var str_chars = GetChars(2);
            var num = (int)value;
            // The mask keeps the high four bits in place instead of shifting them down, which is
            // why the labels are multiples of 0x10; all sixteen values are listed, so slot 0 is
            // always written.
            switch(num & 0xf0)
            {
                case 0x00: str_chars[0] = '0'; break;
                case 0x10: str_chars[0] = '1'; break;
                case 0x20: str_chars[0] = '2'; break;
                case 0x30: str_chars[0] = '3'; break;
                case 0x40: str_chars[0] = '4'; break;
                case 0x50: str_chars[0] = '5'; break;
                case 0x60: str_chars[0] = '6'; break;
                case 0x70: str_chars[0] = '7'; break;
                case 0x80: str_chars[0] = '8'; break;
                case 0x90: str_chars[0] = '9'; break;
                case 0xa0: str_chars[0] = 'A'; break;
                case 0xb0: str_chars[0] = 'B'; break;
                case 0xc0: str_chars[0] = 'C'; break;
                case 0xd0: str_chars[0] = 'D'; break;
                case 0xe0: str_chars[0] = 'E'; break;
                case 0xf0: str_chars[0] = 'F'; break;
            }

            switch(num & 0x0f)
            {
                case 0x00: str_chars[1] = '0'; break;
                case 0x01: str_chars[1] = '1'; break;
                case 0x02: str_chars[1] = '2'; break;
                case 0x03: str_chars[1] = '3'; break;
                case 0x04: str_chars[1] = '4'; break;
                case 0x05: str_chars[1] = '5'; break;
                case 0x06: str_chars[1] = '6'; break;
                case 0x07: str_chars[1] = '7'; break;
                case 0x08: str_chars[1] = '8'; break;
                case 0x09: str_chars[1] = '9'; break;
                case 0x0a: str_chars[1] = 'A'; break;
                case 0x0b: str_chars[1] = 'B'; break;
                case 0x0c: str_chars[1] = 'C'; break;
                case 0x0d: str_chars[1] = 'D'; break;
                case 0x0e: str_chars[1] = 'E'; break;
                case 0x0f: str_chars[1] = 'F'; break;
            }

            // Only the first two chars are appended because the shared buffer may still be longer
            // from an earlier, larger request.
            str.Append(str_chars, 0, 2);
        }
        /// <summary>
        /// A count of zero or less returns before any check, so offset is not validated then.
        /// Otherwise offset must be below Length and offset + count must not exceed Length; with
        /// Length 8 and offset 6, count 2 gives end 8 and appends four chars, while count 3 gives
        /// end 9 and throws for "count".
        /// </summary>
        public static void AppendHex(this System.Text.StringBuilder str, BinaryData bin, int offset, int count)
        {
            if(count <= 0) return;
            if(offset >= bin.Length) throw new ArgumentOutOfRangeException("offset");
            var end = offset + count; // exclusive
            if(end > bin.Length) throw new ArgumentOutOfRangeException("count");

            // Two output chars per input byte; the buffer index l moves by 2 while i moves by 1,
            // so byte i lands at l = 2 * (i - offset), and the buffer always starts at index 0
            // whatever the offset.
            var length = count * 2;
            var str_chars = GetChars(length);

            for(int i=offset, l=0; i<end; i++, l+=2)
            {
                byte t = bin[i];
                int num = (int)t;
                switch(num & 0xf0)
                {
                    case 0x00: str_chars[l+0] = '0'; break;
                    case 0x10: str_chars[l+0] = '1'; break;
                    case 0x20: str_chars[l+0] = '2'; break;
                    case 0x30: str_chars[l+0] = '3'; break;
                    case 0x40: str_chars[l+0] = '4'; break;
                    case 0x50: str_chars[l+0] = '5'; break;
                    case 0x60: str_chars[l+0] = '6'; break;
                    case 0x70: str_chars[l+0] = '7'; break;
                    case 0x80: str_chars[l+0] = '8'; break;
                    case 0x90: str_chars[l+0] = '9'; break;
                    case 0xa0: str_chars[l+0] = 'A'; break;
                    case 0xb0: str_chars[l+0] = 'B'; break;
                    case 0xc0: str_chars[l+0] = 'C'; break;
                    case 0xd0: str_chars[l+0] = 'D'; break;
                    case 0xe0: str_chars[l+0] = 'E'; break;
                    case 0xf0: str_chars[l+0] = 'F'; break;
                }

                switch(num & 0x0f)
                {
                    case 0x00: str_chars[l+1] = '0'; break;
                    case 0x01: str_chars[l+1] = '1'; break;
                    case 0x02: str_chars[l+1] = '2'; break;
                    case 0x03: str_chars[l+1] = '3'; break;
                    case 0x04: str_chars[l+1] = '4'; break;
                    case 0x05: str_chars[l+1] = '5'; break;
                    case 0x06: str_chars[l+1] = '6'; break;
                    case 0x07: str_chars[l+1] = '7'; break;
                    case 0x08: str_chars[l+1] = '8'; break;
                    case 0x09: str_chars[l+1] = '9'; break;
                    case 0x0a: str_chars[l+1] = 'A'; break;
                    case 0x0b: str_chars[l+1] = 'B'; break;
                    case 0x0c: str_chars[l+1] = 'C'; break;
                    case 0x0d: str_chars[l+1] = 'D'; break;
                    case 0x0e: str_chars[l+1] = 'E'; break;
                    case 0x0f: str_chars[l+1] = 'F'; break;
                }
            }

            // Appends exactly the chars written in this call and ignores any longer tail left in
            // the shared buffer.
            str.Append(str_chars, 0, length);
        }
        /// <summary>
        /// Same validation, layout and nibble mapping as the BinaryData overload, reading straight
        /// from the array; a null array throws NullReferenceException at bin.Length, but only when
        /// count is positive.
        /// </summary>
        public static void AppendHex(this System.Text.StringBuilder str, byte[] bin, int offset, int count)
        {
            if(count <= 0) return;
            if(offset >= bin.Length) throw new ArgumentOutOfRangeException("offset");
            var end = offset + count; // exclusive
            if(end > bin.Length) throw new ArgumentOutOfRangeException("count");

            var length = count * 2;
            var str_chars = GetChars(length);

            for(int i=offset, l=0; i<end; i++, l+=2)
            {
                byte t = bin[i];
                int num = (int)t;
                switch(num & 0xf0)
                {
                    case 0x00: str_chars[l+0] = '0'; break;
                    case 0x10: str_chars[l+0] = '1'; break;
                    case 0x20: str_chars[l+0] = '2'; break;
                    case 0x30: str_chars[l+0] = '3'; break;
                    case 0x40: str_chars[l+0] = '4'; break;
                    case 0x50: str_chars[l+0] = '5'; break;
                    case 0x60: str_chars[l+0] = '6'; break;
                    case 0x70: str_chars[l+0] = '7'; break;
                    case 0x80: str_chars[l+0] = '8'; break;
                    case 0x90: str_chars[l+0] = '9'; break;
                    case 0xa0: str_chars[l+0] = 'A'; break;
                    case 0xb0: str_chars[l+0] = 'B'; break;
                    case 0xc0: str_chars[l+0] = 'C'; break;
                    case 0xd0: str_chars[l+0] = 'D'; break;
                    case 0xe0: str_chars[l+0] = 'E'; break;
                    case 0xf0: str_chars[l+0] = 'F'; break;
                }

                switch(num & 0x0f)
                {
                    case 0x00: str_chars[l+1] = '0'; break;
                    case 0x01: str_chars[l+1] = '1'; break;
                    case 0x02: str_chars[l+1] = '2'; break;
                    case 0x03: str_chars[l+1] = '3'; break;
                    case 0x04: str_chars[l+1] = '4'; break;
                    case 0x05: str_chars[l+1] = '5'; break;
                    case 0x06: str_chars[l+1] = '6'; break;
                    case 0x07: str_chars[l+1] = '7'; break;
                    case 0x08: str_chars[l+1] = '8'; break;
                    case 0x09: str_chars[l+1] = '9'; break;
                    case 0x0a: str_chars[l+1] = 'A'; break;
                    case 0x0b: str_chars[l+1] = 'B'; break;
                    case 0x0c: str_chars[l+1] = 'C'; break;
                    case 0x0d: str_chars[l+1] = 'D'; break;
                    case 0x0e: str_chars[l+1] = 'E'; break;
                    case 0x0f: str_chars[l+1] = 'F'; break;
                }
            }

            // As in the other range overloads, nothing is appended when a range check throws,
            // because the append comes after the whole loop.
            str.Append(str_chars, 0, length);
        }
        /// <summary>
        /// Same algorithm again, reading through the ByteArray's Length and indexer; the bounds
        /// checked are the ones that Length reports.
        /// </summary>
        public static void AppendHex(this System.Text.StringBuilder str, Brivizo.Collections.ByteArray bin, int offset, int count)
        {
            if(count <= 0) return;
            if(offset >= bin.Length) throw new ArgumentOutOfRangeException("offset");
            var end = offset + count; // exclusive
            if(end > bin.Length) throw new ArgumentOutOfRangeException("count");

            // count * 2 is also the minimum size requested from GetChars, so every index l + 1
            // written in the loop is inside the buffer.
            var length = count * 2;
            var str_chars = GetChars(length);

            for(int i=offset, l=0; i<end; i++, l+=2)
            {
                byte t = bin[i];
                int num = (int)t;
                switch(num & 0xf0)
                {
                    case 0x00: str_chars[l+0] = '0'; break;
                    case 0x10: str_chars[l+0] = '1'; break;
                    case 0x20: str_chars[l+0] = '2'; break;
                    case 0x30: str_chars[l+0] = '3'; break;
                    case 0x40: str_chars[l+0] = '4'; break;
                    case 0x50: str_chars[l+0] = '5'; break;
                    case 0x60: str_chars[l+0] = '6'; break;
                    case 0x70: str_chars[l+0] = '7'; break;
                    case 0x80: str_chars[l+0] = '8'; break;
                    case 0x90: str_chars[l+0] = '9'; break;
                    case 0xa0: str_chars[l+0] = 'A'; break;
                    case 0xb0: str_chars[l+0] = 'B'; break;
                    case 0xc0: str_chars[l+0] = 'C'; break;
                    case 0xd0: str_chars[l+0] = 'D'; break;
                    case 0xe0: str_chars[l+0] = 'E'; break;
                    case 0xf0: str_chars[l+0] = 'F'; break;
                }

                switch(num & 0x0f)
                {
                    case 0x00: str_chars[l+1] = '0'; break;
                    case 0x01: str_chars[l+1] = '1'; break;
                    case 0x02: str_chars[l+1] = '2'; break;
                    case 0x03: str_chars[l+1] = '3'; break;
                    case 0x04: str_chars[l+1] = '4'; break;
                    case 0x05: str_chars[l+1] = '5'; break;
                    case 0x06: str_chars[l+1] = '6'; break;
                    case 0x07: str_chars[l+1] = '7'; break;
                    case 0x08: str_chars[l+1] = '8'; break;
                    case 0x09: str_chars[l+1] = '9'; break;
                    case 0x0a: str_chars[l+1] = 'A'; break;
                    case 0x0b: str_chars[l+1] = 'B'; break;
                    case 0x0c: str_chars[l+1] = 'C'; break;
                    case 0x0d: str_chars[l+1] = 'D'; break;
                    case 0x0e: str_chars[l+1] = 'E'; break;
                    case 0x0f: str_chars[l+1] = 'F'; break;
                }
            }

            str.Append(str_chars, 0, length);
        }

        /// <summary>
        /// The one-line wrapper is marked for aggressive inlining, a hint that lets the JIT replace
        /// the call with the Append call itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void AppendChars(this System.Text.StringBuilder str, char[] chars)
        {
            str.Append(chars);
        }

        /// <summary>
        /// Passes offset and count through unchanged, so range checking is left entirely to
        /// StringBuilder.Append, which throws ArgumentOutOfRangeException for a range outside the
        /// array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void AppendChars(this System.Text.StringBuilder str, char[] chars, int offset, int count)
        {
            str.Append(chars, offset, count);
        }
    }
}
