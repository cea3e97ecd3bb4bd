namespace Brivizo
{
	/// <summary>
	/// A key by what it types on the current layout, numbered as the browsers' key codes. A key
	/// outside these members is its SDL scancode with the 0x400000 flag.
	/// </summary>
	public enum Key
	{
		/// <summary>
		/// Matches every key in a bind.
		/// </summary>
		Any = -1,
		Unknown = 0,

		Backspace = 8,
		BackSpace = Backspace,
		Tab = 9,
		Enter = 13,
		Shift = 16,
		Control = 17,
		Alt = 18,
		Pause = 19,
		CapsLock = 20,
		Escape = 27,
		Esc = Escape,
		Space = 32,
		PageUp = 33,
		PageDown = 34,
		End = 35,
		Home = 36,
		Left = 37,
		Up = 38,
		Right = 39,
		Down = 40,
		PrintScreen = 44,
		Insert = 45,
		Delete = 46,

		N0 = 48, N1, N2, N3, N4, N5, N6, N7, N8, N9,

		A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,

		LWin = 91,
		RWin = 92,

		Numpad0 = 96, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
		Keypad0 = Numpad0, Keypad1 = Numpad1, Keypad2 = Numpad2, Keypad3 = Numpad3, Keypad4 = Numpad4,
		Keypad5 = Numpad5, Keypad6 = Numpad6, Keypad7 = Numpad7, Keypad8 = Numpad8, Keypad9 = Numpad9,
		Multiply = 106,
		Add = 107,
		Subtract = 109,
		Decimal = 110,
		Divide = 111,

		F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,

		NumLock = 144,
		ScrollLock = 145,

		Semicolon = 186,
		Equals = 187,
		Comma = 188,
		Minus = 189,
		Period = 190,
		Slash = 191,
		Tilde = 192,
		LBracket = 219,
		Backslash = 220,
		RBracket = 221,
		Quote = 222,
	}

	public enum KeyState
	{
		Released,
		Pressed,
	}

	/// <summary>
	/// One key's state on this and the previous frame, kept by the InputHandler.
	/// </summary>
	public class KeyboardButton
	{
		public readonly Key Key;
		public KeyState State;
		public KeyState LastState;

		public KeyboardButton(Key key)
		{
			this.Key = key;
		}
	}
}
