using System;

namespace Brivizo.Text
{
    /// <summary>
    /// Represents a type of markup.
    /// </summary>
    [Flags]
    public enum MarkupType
    {
        /// <summary>
        /// Use no markup and reset all styles to default.
        /// </summary>
        ResetAll = 0,
        /// <summary>
        /// Use bold markup.
        /// </summary>
        Bold = 1,
        /// <summary>
        /// Use italic markup.
        /// </summary>
        Italic = 2,
        /// <summary>
        /// Use underline markup.
        /// </summary>
        Underline = 4,
        /// <summary>
        /// Use a color within a range of 0-255.
        /// </summary>
        Color = 8,
        /// <summary>
        /// Use a size value.
        /// </summary>
        Size = 16,
        /// Alias for bold/italic.
        BoldItalic = Bold | Italic,
        /// Alias for bold/underline.
        BoldUnderline = Bold | Underline,
        /// Alias for italic/underline.
        ItalicUnderline = Italic | Underline,
        /// Alias for italic/underline/bold.
        BoldItalicUnderline = Bold | Italic | Underline,
        /// <summary>
        /// Not a style, used to mark that an item was or should be reset back to defaults.
        /// </summary>
        Reset = 0x40,
    }
}
