namespace Brivizo
{
	/// <summary>
	/// When a bind fires.
	/// </summary>
	public enum InputType
	{
		/// <summary>
		/// Once, on the frame the key or button goes down.
		/// </summary>
		Press,
		Pressed = Press,
		/// <summary>
		/// Once, on the frame the key or button comes up.
		/// </summary>
		Release,
		Released = Release,
		/// <summary>
		/// On every frame the key or button is held, the first included.
		/// </summary>
		Down,
	}

	public enum InputDevice
	{
		Keyboard,
		Mouse,
		Gamepad,
	}

	/// <summary>
	/// The family of button prompts to show.
	/// </summary>
	public enum InputCategory
	{
		/// <summary>
		/// The keyboard.
		/// </summary>
		PC,
		Typing = PC,
		XBox360,
		SuperNES,
		PSVita,
		PlayStation4,
	}

	/// <summary>
	/// Buttons in the order of the standard gamepad layout.
	/// </summary>
	public enum GamepadButtons
	{
		/// <summary>
		/// Matches every button in a bind; as a button of a Gamepad it is pressed as far as the
		/// most pressed button.
		/// </summary>
		Any = -1,
		All = Any,
		A = 0,
		B,
		X,
		Y,
		L,
		LeftShoulder = L,
		R,
		RightShoulder = R,
		LTrigger,
		RTrigger,
		Select,
		Back = Select,
		Start,
		LStick,
		RStick,
		Up,
		DpadUp = Up,
		DPadUp = Up,
		Down,
		DpadDown = Down,
		DPadDown = Down,
		Left,
		DpadLeft = Left,
		DPadLeft = Left,
		Right,
		DpadRight = Right,
		DPadRight = Right,
		Home,
	}

	public enum GamepadAxis
	{
		LeftX,
		LeftY,
		RightX,
		RightY,
	}

	/// <summary>
	/// Numbered as SDL numbers the mouse buttons.
	/// </summary>
	public enum MouseButtons
	{
		Left = 1,
		Middle,
		Right,
		Button4,
		Button5,
	}

	/// <summary>
	/// How stick values inside the dead zone are dropped: each axis on its own, or both by the
	/// stick's distance from the centre. What is left is stretched back to the full range.
	/// </summary>
	public enum DeadzoneProcessingStyle
	{
		Axial,
		Radial,
	}

	public enum PlayerIndex
	{
		One,
		Two,
		Three,
		Four,
	}
}
