namespace Brivizo.Localization
{
    /// <summary>
    /// Represents the formatting of a <see cref="LocalizableTextBlock"/>.
    /// Raw is exactly as-is and will be converted to the device's format automatically.
    /// Markup is in the format of markup (such as MD). HTML is
    /// in the form of HTML markup.
    /// </summary>
    public enum LocalizableFormat
    {
        /// <summary>
        /// Raw is exactly as-is and will be converted to the device's format automatically.
        /// </summary>
        Raw = 0,

        /// <summary>
        /// Markup is in the format of markup (such as MD).
        /// </summary>
        Markup = 1,

        /// <summary>
        /// HTML is in the form of HTML markup.
        /// </summary>
        HTML = 2
    }
}
