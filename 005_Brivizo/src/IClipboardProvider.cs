namespace Brivizo
{
	/// <summary>
	/// The platform clipboard behind Clipboard.
	/// </summary>
	internal interface IClipboardProvider
	{
		void SetText(string text, bool fromKeyboardShortcut);
		void SetText(string plainText, string rtfText, string htmlText);
		string Text { get; }
	}
}
