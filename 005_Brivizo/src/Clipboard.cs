namespace Brivizo
{
    public static class Clipboard
    {
        #region Public API

        public static void Init()
        {
            // Repeat calls return early, so the backend is created once and later calls never
            // replace it.
            if (initialized) return;

            initialized = true;
            // Until Init runs this stays null, so SetText and Text fail if called first.
            platformClipboard = new FNAClipboard();
        }

        /// <summary>
        /// Sets the text on the clipboard
        /// </summary>
        /// <param name="text">Text to be set to the clipboard.</param>
        /// <param name="fromKeyboardShortcut">The command was from a keyboard shortcut (ctrl+c) or context menu</param>
        public static void SetText(string text, bool fromKeyboardShortcut)
        {
            platformClipboard.SetText(text, fromKeyboardShortcut);
        }

        /// <summary>
        /// Sets parallel text and rich text on the clipboard
        /// </summary>
        /// <param name="plainText">Regular text to be set to the clipboard</param>
        /// <param name="rtfText">Rich text format version of the text</param>
        /// <param name="htmlText">HTML version of the text</param>
        public static void SetText(string plainText, string rtfText, string htmlText)
        {
            platformClipboard.SetText(plainText, rtfText, htmlText);
        }

        /// <summary>
        /// Retrieves the text currently stored on the clipboard
        /// </summary>
        /// <value>The clipboard text</value>
        public static string Text
        {
            get { return platformClipboard.Text; }
        }

        /// <summary>
        /// Retrieves the clipboard backend used on the local platform
        /// </summary>
        internal static IClipboardProvider Provider
        {
            get { return platformClipboard; }
        }

        #endregion

        #region Private properties

        private static bool initialized;
        private static IClipboardProvider platformClipboard;

        #endregion
    }
}
