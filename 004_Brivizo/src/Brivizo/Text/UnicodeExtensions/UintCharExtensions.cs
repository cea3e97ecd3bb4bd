/*
 * Extension predicates that classify a code point held in a uint, each by fixed comparisons
 * against ASCII or Latin-1 ranges, with no shared state.
 */
namespace Brivizo.Text.UnicodeExtensions
{
    public static class UintCharExtensions
    {
        public static bool IsMarkup(this uint chr)
        {
            return chr == 6;
        }
        
        public static bool IsControl(this uint c)
        {
            // Covers C0 (0 to 31), DEL (0x7F) and the C1 range 0x80 to 0x9F.
            return c >= 0 && c <= 31 || c >= 0x7F && c <= 0x9F;
        }

        public static bool IsNonPrintableControl(this uint c) // matches C0 controls and DEL, but not \n, \t, \r
        {
            // Unlike IsControl, this excludes the C1 range, so 0x85 returns false here.
            return c >= 0 && c <= 8 || c == 11 || c == 12 || c >= 14 && c <= 31 || c == 0x7F;
        }

        public static bool IsPrintableAscii(this uint c)
        {
            return c > 31 && c < 127;
        }

        public static bool IsDigit(this uint c)
        {
            return c >= '0' && c <= '9';
        }

        public static bool IsAsciiLetter(this uint c, bool allowUpper = true, bool allowLower = true)
        {
            // With both flags false, every input returns false; for example, 'a' with allowLower
            // false returns false.
            return (c >= 'A' && c <= 'Z' && allowUpper) || (c >= 'a' && c <= 'z' && allowLower);
        }

        public static bool IsNewLine(this uint c)
        {
            return c == '\n';
        }

        public static bool IsWhiteSpace(this uint c)
        {
            // Only these four ASCII characters count, so form feed, vertical tab and non-ASCII
            // spaces return false.
            return c == ' ' || c == '\n' || c == '\t' || c == '\r';
        }
    }
}
