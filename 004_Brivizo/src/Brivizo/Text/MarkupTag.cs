/*
 * Describes one parsed style code as a MarkupType flag set plus a color or size, and converts it
 * back out. ToCode rebuilds a code through Markup, ToText writes a readable caret form, and
 * ToString writes a label. The flag properties decode Type. Length gives how many characters the
 * code spans in the source text, which the converters and the word splitter use to skip past it.
 */
using System;

namespace Brivizo.Text
{
    public class MarkupTag
    {
        public MarkupType Type { get; set; }
        public Color? Color { get; set; }
        public double Size { get; set; }
        /// <summary>
        /// Index stays -1 unless one is given; HasIndex tests for that.
        /// </summary>
        public int Index { get; set; }

        public MarkupTag( MarkupType type, Color? color = null, double size = 0, int index = -1 )
        {
            Type = type;
            Color = color;
            Size = size;
            Index = index;
        }

        public override string ToString()
        {
            // Size is checked before color, and both before the style flags; anything with no
            // style flag set is reported as ResetAll.
            if ( IsSize )
                return Reset ? "Size, Reset" : "Size: " + Size;
            if ( IsColor )
                return Reset ? "Color, Reset" : "Color: " + Color;

            var bold = Bold;
            var italic = Italic;
            var underline = Underline;
            if ( bold && italic && underline )
                return Reset ? "Bold, Italic, Underline, Reset" : "Bold, Italic, Underline";
            if ( bold && italic )
                return Reset ? "Bold, Italic, Reset" : "Bold, Italic";
            if ( bold && underline )
                return Reset ? "Bold, Underline, Reset" : "Bold, Underline";
            if ( italic && underline )
                return Reset ? "Italic, Underline, Reset" : "Italic, Underline";
            if ( bold )
                return Reset ? "Bold, Reset" : "Bold";
            if ( italic )
                return Reset ? "Italic, Reset" : "Italic";
            if ( underline )
                return Reset ? "Underline, Reset" : "Underline";

            return "ResetAll";
        }

        public string ToCode()
        {
            if ( IsSize )
                return Markup.Size( Size );
            if ( IsColor )
                return Markup.Color( Color );
            // Only the style bits are kept, with the Reset flag.
            return Markup.Write( (Type & MarkupType.BoldItalicUnderline) | (Reset ? MarkupType.Reset : 0) );
        }

        public string ToText()
        {
            // Reset and ResetAll share the same text; style combinations expand to one caret code
            // per style, with upper-case letters marking resets.
            switch ( Type )
            {
                case MarkupType.ResetAll:
                case MarkupType.Reset: return "^mr";
                case MarkupType.Bold: return "^mb";
                case MarkupType.Italic: return "^mi";
                case MarkupType.Underline: return "^mu";
                case MarkupType.BoldItalic: return "^mb^mi";
                case MarkupType.BoldItalicUnderline: return "^mb^mi^mu";
                case MarkupType.BoldUnderline: return "^mb^mu";
                case MarkupType.ItalicUnderline: return "^mi^mu";
                // A color tag without a color value writes nothing.
                case MarkupType.Color: return Color == null ? string.Empty : "^mc" + Color.Value.ToRGBAHex();
                case MarkupType.Size:
                    // Sizes are written as exactly four characters: 12 gives "^ms0012", 12.5 gives
                    // "^ms12.5", 12.25 is cut to "^ms12.2", and 100.25, whose fourth character is
                    // the point, gives "^ms0100".
                    if ( Size <= 0 )
                        return string.Empty;
                    else
                    {
                        var str = Size.ToStringInvariant();
                        if ( str.Length > 4 )
                            return str[3] == '.' ? string.Format( "^ms{0}{1}", "0", str.Substring( 0, 3 ) ) : string.Format( "^ms{0}", str.Substring( 0, 4 ) );
                        else if ( str.Length < 4 )
                            return string.Format( "^ms{0}{1}", new string( '0', 4 - str.Length ), str );
                        return "^ms" + str;
                    }
                case MarkupType.Bold | MarkupType.Reset: return "^mB";
                case MarkupType.Italic | MarkupType.Reset: return "^mI";
                case MarkupType.Underline | MarkupType.Reset: return "^mU";
                case MarkupType.Bold | MarkupType.Italic | MarkupType.Reset: return "^mB^mI";
                case MarkupType.Bold | MarkupType.Italic | MarkupType.Underline | MarkupType.Reset: return "^mB^mI^mU";
                case MarkupType.Bold | MarkupType.Underline | MarkupType.Reset: return "^mB^mU";
                case MarkupType.Italic | MarkupType.Underline | MarkupType.Reset: return "^mI^mU";
                case MarkupType.Size | MarkupType.Reset: return "^mS";
                case MarkupType.Color | MarkupType.Reset: return "^mC";

                default:
                    // Any other value is written as a number of at least two digits: single digits
                    // get a leading zero, and negatives are shown as 00.
                    var type = Math.Max( 0, (int)Type );
                    return "^mx" + (type < 10 ? "0" + type.ToStringInvariant() : type.ToStringInvariant());
            }
        }

        /// <summary>
        /// A Reset code always spans 2 characters, even for color or size; otherwise color spans 6,
        /// size 4 and style codes 2.
        /// </summary>
        public int Length { get { return (Type & MarkupType.Reset) == MarkupType.Reset ? 2 : Type == MarkupType.Color ? 6 : Type == MarkupType.Size ? 4 : 2; } }
        public bool Bold { get { return Type.HasFlag( MarkupType.Bold ); } }
        public bool Italic { get { return Type.HasFlag( MarkupType.Italic ); } }
        public bool Underline { get { return Type.HasFlag( MarkupType.Underline ); } }
        /// <summary>
        /// Flags are tested with HasFlag, so a combined type such as Bold|Italic reports both Bold
        /// and Italic as true.
        /// </summary>
        public bool IsColor { get { return Type.HasFlag( MarkupType.Color ); } }
        public bool IsSize { get { return Type.HasFlag( MarkupType.Size ); } }
        public bool Reset { get { return Type.HasFlag( MarkupType.Reset ); } }
        public bool ResetAll { get { return Type == MarkupType.ResetAll; } }
        /// <summary>
        /// Falls back to transparent black when there is no color.
        /// </summary>
        public Color Premultiplied { get { return Color?.Premultiply() ?? Brivizo.Color.TransparentBlack; } }
        public bool HasIndex { get { return Index >= 0; } }
    }
}
