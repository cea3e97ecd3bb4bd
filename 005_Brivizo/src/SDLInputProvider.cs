/*
 * Two lookup tables, filled once by the static constructor, link SDL keys to the engine's Key
 * values. keys turns an SDL key code into a Key for ToKey, and scancodes turns a Key back into a
 * physical scancode for LocationalToActual. LocationalToActual asks SDL which key code the current
 * layout gives that scancode, then runs it through ToKey again. Key codes with no entry become the
 * scancode with a flag bit set, so every SDL key still yields a Key.
 */
using System.Collections.Generic;
using SDL2;

namespace Brivizo.Input
{
	/// <summary>
	/// Keys through SDL: turns SDL's key codes into Key values, and finds the key the current
	/// layout puts where a US keyboard has a given key.
	/// </summary>
	internal class SDLInputProvider : IInputProvider
	{
		/// <summary>
		/// The bit ToKey sets on a Key built from a raw scancode.
		/// </summary>
		private const int ScanCodeFlag = 0x400000;

		/// <summary>
		/// Several key codes may give one Key; for example, both Shift keys give Key.Shift.
		/// </summary>
		private static readonly Dictionary<SDL.SDL_Keycode, Key> keys = new Dictionary<SDL.SDL_Keycode, Key>();
		/// <summary>
		/// Holds one scancode per Key, the first one added.
		/// </summary>
		private static readonly Dictionary<Key, SDL.SDL_Scancode> scancodes = new Dictionary<Key, SDL.SDL_Scancode>();

		static SDLInputProvider()
		{
			// Relies on the letters being consecutive in Key and in both SDL enums: i = 2 gives
			// Key.C, SDL_SCANCODE_C and SDLK_c.
			for (int i = 0; i < 26; i++)
				Add(Key.A + i, SDL.SDL_Scancode.SDL_SCANCODE_A + i, SDL.SDL_Keycode.SDLK_a + i);
			// SDL puts 0 after 9; its key codes are the characters.
			for (int i = 0; i < 10; i++)
				Add(Key.N0 + i, i == 0 ? SDL.SDL_Scancode.SDL_SCANCODE_0 : SDL.SDL_Scancode.SDL_SCANCODE_1 + i - 1, SDL.SDL_Keycode.SDLK_0 + i);
			// The keypad puts 0 after 9 in both SDL enums, so the key codes need the same special
			// case as the scancodes.
			for (int i = 0; i < 10; i++)
				Add(Key.Numpad0 + i, i == 0 ? SDL.SDL_Scancode.SDL_SCANCODE_KP_0 : SDL.SDL_Scancode.SDL_SCANCODE_KP_1 + i - 1,
					i == 0 ? SDL.SDL_Keycode.SDLK_KP_0 : SDL.SDL_Keycode.SDLK_KP_1 + i - 1);
			// F1 to F12 are consecutive in all three enums.
			for (int i = 0; i < 12; i++)
				Add(Key.F1 + i, SDL.SDL_Scancode.SDL_SCANCODE_F1 + i, SDL.SDL_Keycode.SDLK_F1 + i);

			Add(Key.Backspace, SDL.SDL_Scancode.SDL_SCANCODE_BACKSPACE, SDL.SDL_Keycode.SDLK_BACKSPACE);
			Add(Key.Tab, SDL.SDL_Scancode.SDL_SCANCODE_TAB, SDL.SDL_Keycode.SDLK_TAB);
			Add(Key.Enter, SDL.SDL_Scancode.SDL_SCANCODE_RETURN, SDL.SDL_Keycode.SDLK_RETURN);
			// The keypad Enter adds only its key code; the main Return scancode, added first,
			// stays the one looked up for Key.Enter.
			Add(Key.Enter, SDL.SDL_Scancode.SDL_SCANCODE_KP_ENTER, SDL.SDL_Keycode.SDLK_KP_ENTER);
			// The left keys come first, so lookups for Shift, Control and Alt use the left
			// scancode.
			Add(Key.Shift, SDL.SDL_Scancode.SDL_SCANCODE_LSHIFT, SDL.SDL_Keycode.SDLK_LSHIFT);
			Add(Key.Shift, SDL.SDL_Scancode.SDL_SCANCODE_RSHIFT, SDL.SDL_Keycode.SDLK_RSHIFT);
			Add(Key.Control, SDL.SDL_Scancode.SDL_SCANCODE_LCTRL, SDL.SDL_Keycode.SDLK_LCTRL);
			Add(Key.Control, SDL.SDL_Scancode.SDL_SCANCODE_RCTRL, SDL.SDL_Keycode.SDLK_RCTRL);
			Add(Key.Alt, SDL.SDL_Scancode.SDL_SCANCODE_LALT, SDL.SDL_Keycode.SDLK_LALT);
			Add(Key.Alt, SDL.SDL_Scancode.SDL_SCANCODE_RALT, SDL.SDL_Keycode.SDLK_RALT);
			Add(Key.Pause, SDL.SDL_Scancode.SDL_SCANCODE_PAUSE, SDL.SDL_Keycode.SDLK_PAUSE);
			Add(Key.CapsLock, SDL.SDL_Scancode.SDL_SCANCODE_CAPSLOCK, SDL.SDL_Keycode.SDLK_CAPSLOCK);
			Add(Key.Escape, SDL.SDL_Scancode.SDL_SCANCODE_ESCAPE, SDL.SDL_Keycode.SDLK_ESCAPE);
			Add(Key.Space, SDL.SDL_Scancode.SDL_SCANCODE_SPACE, SDL.SDL_Keycode.SDLK_SPACE);
			Add(Key.PageUp, SDL.SDL_Scancode.SDL_SCANCODE_PAGEUP, SDL.SDL_Keycode.SDLK_PAGEUP);
			Add(Key.PageDown, SDL.SDL_Scancode.SDL_SCANCODE_PAGEDOWN, SDL.SDL_Keycode.SDLK_PAGEDOWN);
			Add(Key.End, SDL.SDL_Scancode.SDL_SCANCODE_END, SDL.SDL_Keycode.SDLK_END);
			Add(Key.Home, SDL.SDL_Scancode.SDL_SCANCODE_HOME, SDL.SDL_Keycode.SDLK_HOME);
			Add(Key.Left, SDL.SDL_Scancode.SDL_SCANCODE_LEFT, SDL.SDL_Keycode.SDLK_LEFT);
			Add(Key.Up, SDL.SDL_Scancode.SDL_SCANCODE_UP, SDL.SDL_Keycode.SDLK_UP);
			Add(Key.Right, SDL.SDL_Scancode.SDL_SCANCODE_RIGHT, SDL.SDL_Keycode.SDLK_RIGHT);
			Add(Key.Down, SDL.SDL_Scancode.SDL_SCANCODE_DOWN, SDL.SDL_Keycode.SDLK_DOWN);
			Add(Key.PrintScreen, SDL.SDL_Scancode.SDL_SCANCODE_PRINTSCREEN, SDL.SDL_Keycode.SDLK_PRINTSCREEN);
			Add(Key.Insert, SDL.SDL_Scancode.SDL_SCANCODE_INSERT, SDL.SDL_Keycode.SDLK_INSERT);
			Add(Key.Delete, SDL.SDL_Scancode.SDL_SCANCODE_DELETE, SDL.SDL_Keycode.SDLK_DELETE);
			Add(Key.LWin, SDL.SDL_Scancode.SDL_SCANCODE_LGUI, SDL.SDL_Keycode.SDLK_LGUI);
			Add(Key.RWin, SDL.SDL_Scancode.SDL_SCANCODE_RGUI, SDL.SDL_Keycode.SDLK_RGUI);
			Add(Key.Multiply, SDL.SDL_Scancode.SDL_SCANCODE_KP_MULTIPLY, SDL.SDL_Keycode.SDLK_KP_MULTIPLY);
			Add(Key.Add, SDL.SDL_Scancode.SDL_SCANCODE_KP_PLUS, SDL.SDL_Keycode.SDLK_KP_PLUS);
			Add(Key.Subtract, SDL.SDL_Scancode.SDL_SCANCODE_KP_MINUS, SDL.SDL_Keycode.SDLK_KP_MINUS);
			Add(Key.Decimal, SDL.SDL_Scancode.SDL_SCANCODE_KP_PERIOD, SDL.SDL_Keycode.SDLK_KP_PERIOD);
			Add(Key.Divide, SDL.SDL_Scancode.SDL_SCANCODE_KP_DIVIDE, SDL.SDL_Keycode.SDLK_KP_DIVIDE);
			Add(Key.NumLock, SDL.SDL_Scancode.SDL_SCANCODE_NUMLOCKCLEAR, SDL.SDL_Keycode.SDLK_NUMLOCKCLEAR);
			Add(Key.ScrollLock, SDL.SDL_Scancode.SDL_SCANCODE_SCROLLLOCK, SDL.SDL_Keycode.SDLK_SCROLLLOCK);
			Add(Key.Semicolon, SDL.SDL_Scancode.SDL_SCANCODE_SEMICOLON, SDL.SDL_Keycode.SDLK_SEMICOLON);
			Add(Key.Equals, SDL.SDL_Scancode.SDL_SCANCODE_EQUALS, SDL.SDL_Keycode.SDLK_EQUALS);
			Add(Key.Comma, SDL.SDL_Scancode.SDL_SCANCODE_COMMA, SDL.SDL_Keycode.SDLK_COMMA);
			Add(Key.Minus, SDL.SDL_Scancode.SDL_SCANCODE_MINUS, SDL.SDL_Keycode.SDLK_MINUS);
			Add(Key.Period, SDL.SDL_Scancode.SDL_SCANCODE_PERIOD, SDL.SDL_Keycode.SDLK_PERIOD);
			Add(Key.Slash, SDL.SDL_Scancode.SDL_SCANCODE_SLASH, SDL.SDL_Keycode.SDLK_SLASH);
			// Key.Tilde is bound to SDL's grave key.
			Add(Key.Tilde, SDL.SDL_Scancode.SDL_SCANCODE_GRAVE, SDL.SDL_Keycode.SDLK_BACKQUOTE);
			Add(Key.LBracket, SDL.SDL_Scancode.SDL_SCANCODE_LEFTBRACKET, SDL.SDL_Keycode.SDLK_LEFTBRACKET);
			Add(Key.Backslash, SDL.SDL_Scancode.SDL_SCANCODE_BACKSLASH, SDL.SDL_Keycode.SDLK_BACKSLASH);
			Add(Key.RBracket, SDL.SDL_Scancode.SDL_SCANCODE_RIGHTBRACKET, SDL.SDL_Keycode.SDLK_RIGHTBRACKET);
			Add(Key.Quote, SDL.SDL_Scancode.SDL_SCANCODE_APOSTROPHE, SDL.SDL_Keycode.SDLK_QUOTE);
		}

		/// <summary>
		/// The first scancode given for a key is where the key is looked up.
		/// </summary>
		private static void Add(Key key, SDL.SDL_Scancode scancode, SDL.SDL_Keycode keycode)
		{
			// A later call for the same key code would overwrite the entry; the constructor gives
			// each key code only once.
			keys[keycode] = key;
			if (!scancodes.ContainsKey(key))
				scancodes[key] = scancode;
		}

		/// <summary>
		/// A key code without a Key member gives the scancode with the 0x400000 flag.
		/// </summary>
		internal static Key ToKey(SDL.SDL_Keycode keycode, SDL.SDL_Scancode scancode)
		{
			Key key;
			if (keys.TryGetValue(keycode, out key))
				return key;
			// Scancode 100 becomes 100 | 0x400000 = 4194404; the result need not be a named Key
			// member.
			return (Key)((int)scancode | ScanCodeFlag);
		}

		public Key LocationalToActual(Key key)
		{
			SDL.SDL_Scancode scancode;
			// Keys with no scancode, including those ToKey built with the flag, come back
			// unchanged.
			if (!scancodes.TryGetValue(key, out scancode))
				return key;
			// SDL knows no layout before its video is up.
			var keycode = SDL.SDL_GetKeyFromScancode(scancode);
			// If the layout puts q where a US keyboard has A, then Key.A maps to SDL_SCANCODE_A,
			// then to SDLK_q, then to Key.Q.
			return keycode == SDL.SDL_Keycode.SDLK_UNKNOWN ? key : ToKey(keycode, scancode);
		}

		/// <summary>
		/// SDL's names are no better than the engine's: null everywhere.
		/// </summary>
		public string GetKeyNameByPlatform(Key key, bool shortened)
		{
			return null;
		}
	}
}
