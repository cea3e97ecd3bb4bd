/*
 * Routes clipboard reads and writes to SDL; only plain text is stored, and a missing clipboard
 * reads as empty.
 */
using SDL2;

namespace Brivizo {
	internal class FNAClipboard : IClipboardProvider {
		public void SetText(string text, bool fromKeyboardShortcut) {
			SDL.SDL_SetClipboardText(text);
		}

		public void SetText(string plainText, string rtfText, string htmlText) {
			SDL.SDL_SetClipboardText(plainText);
		}

		public string Text {
			get { return SDL.SDL_GetClipboardText() ?? string.Empty; }
		}
	}
}
