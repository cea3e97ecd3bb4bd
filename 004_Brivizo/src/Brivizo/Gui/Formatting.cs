/*
 * Tracks the current text style (size, bold, italic, underline, kerning, colour) against a fixed
 * base style captured at construction. Markup tags move the current values away from the base or
 * back to it. The Reset methods restore some or all of them, and Clone and CopyFrom carry current
 * values between instances. Base values are readonly, so only a new instance can change them.
 */
using System;
using Brivizo.Text;

namespace Brivizo.Gui
{
    public class Formatting : ICloneable
    {
        /// <summary>
        /// Current values. Each has a readonly Base counterpart that the Reset methods restore.
        /// </summary>
        public double Size;
        public readonly double BaseSize;
        public bool Bold;
        public readonly bool BaseBold;
        public bool Italic;
        public readonly bool BaseItalic;
        public bool Underline;
        public readonly bool BaseUnderline;
        public bool Kerning;
        public readonly bool BaseKerning;
        public Color? Color;
        public readonly Color? BaseColor;

        /// <summary>
        /// Stores the arguments as the base style, then calls Reset so the current values start out
        /// equal to it.
        /// </summary>
        public Formatting(double size, bool bold, bool italic, bool underline, bool kerning, Color? color)
        {
            this.BaseSize = size;
            this.BaseBold = bold;
            this.BaseItalic = italic;
            this.BaseUnderline = underline;
            this.BaseKerning = kerning;
            this.BaseColor = color;
            Reset();
        }
        
        /// <summary>
        /// A null tag leaves the style unchanged.
        /// </summary>
        public void ApplyMarkup(MarkupTag markup)
        {
            if(markup == null)
            {
                return;
            }
            // When Reset is set, every property the tag names goes back to its base value instead
            // of taking the tag's value.
            var resetBase = markup.Reset;
            // ResetAll runs first, so the property updates below apply on top of the restored base
            // style.
            if(markup.ResetAll)
            {
                Reset();
            }
            if(markup.IsSize)
            {
                Size = resetBase ? BaseSize : markup.Size;
            }
            // A colour tag with no value keeps the current colour. A given colour is stored
            // premultiplied.
            if(markup.IsColor)
            {
                Color = resetBase ? BaseColor :
                    markup.Color.HasValue ? markup.Color.Value.Premultiply() : Color;
            }
            // Bold, Italic and Underline are only switched on by a tag, or returned to base when
            // Reset is set. With a base of false, a Bold tag gives true and a later Bold tag with
            // Reset gives false again. Kerning is never changed by markup.
            if(markup.Bold)
            {
                Bold = resetBase ? BaseBold : true;
            }
            if(markup.Italic)
            {
                Italic = resetBase ? BaseItalic : true;
            }
            if(markup.Underline)
            {
                Underline = resetBase ? BaseUnderline : true;
            }
        }

        /// <summary>
        /// Copies only the current values, so the base values of this instance stay as constructed.
        /// A null source is ignored.
        /// </summary>
        public void CopyFrom(Formatting f)
        {
            if(f == null)
            {
                return;
            }
            this.Size = f.Size;
            this.Bold = f.Bold;
            this.Italic = f.Italic;
            this.Underline = f.Underline;
            this.Kerning = f.Kerning;
            this.Color = f.Color;
        }

        /// <summary>
        /// Builds a new instance from the same base values, then overwrites its current values, so
        /// Reset on the clone returns to the same base.
        /// </summary>
        public Formatting Clone()
        {
            var formatting = new Formatting(BaseSize, BaseBold, BaseItalic, BaseUnderline, BaseKerning, BaseColor);
            formatting.Size = this.Size;
            formatting.Bold = this.Bold;
            formatting.Italic = this.Italic;
            formatting.Underline = this.Underline;
            formatting.Kerning = this.Kerning;
            formatting.Color = this.Color;
            return formatting;
        }

        public void Reset()
        {
            Size = BaseSize;
            Bold = BaseBold;
            Italic = BaseItalic;
            Underline = BaseUnderline;
            Kerning = BaseKerning;
            Color = BaseColor;
        }

        public void ResetSize() { Size = BaseSize; }
        public void ResetBold() { Bold = BaseBold; }
        public void ResetItalic() { Italic = BaseItalic; }
        public void ResetUnderline() { Underline = BaseUnderline; }
        public void ResetKerning() { Kerning = BaseKerning; }
        public void ResetColor() { Color = BaseColor; }

        /// <summary>
        /// Restores only the flags passed as true. Size, kerning and colour are left alone.
        /// </summary>
        public void Reset(bool bold, bool italic, bool underline)
        {
            if(bold) { Bold = BaseBold; }
            if(italic) { Italic = BaseItalic; }
            if(underline) { Underline = BaseUnderline; }
        }

        /// <summary>
        /// Returns the typed clone through the non-generic interface.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
