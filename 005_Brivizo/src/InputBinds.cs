using System;

namespace Brivizo
{
	/// <summary>
	/// A bind of the InputHandler: a KeyBind, MouseBind or GamepadBind.
	/// </summary>
	public interface IInputBind
	{
		InputDevice Device { get; }

		/// <summary>
		/// The value given when binding, as a number; 0 when none was.
		/// </summary>
		int Info { get; }
	}

	public struct KeyBind : IInputBind
	{
		/// <summary>
		/// The bound key, by what it types.
		/// </summary>
		public readonly Key VirtualKey;

		/// <summary>
		/// The state of the bound key.
		/// </summary>
		public readonly KeyboardButton Key;

		internal readonly InputType Type;
		internal readonly Action<InputEvent> Handler;

		/// <summary>
		/// Fires only on the key-down events the keyboard repeats while a key is held.
		/// </summary>
		internal readonly bool Repeat;

		private readonly int info;

		internal KeyBind(KeyboardButton key, InputType type, Action<InputEvent> handler, int info, bool repeat)
		{
			this.VirtualKey = key.Key;
			this.Key = key;
			this.Type = type;
			this.Handler = handler;
			this.info = info;
			this.Repeat = repeat;
		}

		public InputDevice Device { get { return InputDevice.Keyboard; } }
		public int Info { get { return info; } }

		/// <summary>
		/// The same as VirtualKey: keys are bound by what they type.
		/// </summary>
		public Key PhysicalKey { get { return VirtualKey; } }

		public int KeyCode { get { return (int)VirtualKey; } }
	}

	public struct MouseBind : IInputBind
	{
		public readonly MouseButtons Button;
		internal readonly InputType Type;
		internal readonly Action<InputEvent> Handler;
		private readonly int info;

		internal MouseBind(MouseButtons button, InputType type, Action<InputEvent> handler, int info)
		{
			this.Button = button;
			this.Type = type;
			this.Handler = handler;
			this.info = info;
		}

		public InputDevice Device { get { return InputDevice.Mouse; } }
		public int Info { get { return info; } }
	}

	public struct GamepadBind : IInputBind
	{
		public readonly GamepadButtons Button;
		internal readonly InputType Type;
		internal readonly Action<InputEvent> Handler;

		/// <summary>
		/// The gamepad's index, or -1 for every gamepad.
		/// </summary>
		internal readonly int GamepadIndex;

		private readonly int info;

		internal GamepadBind(GamepadButtons button, InputType type, Action<InputEvent> handler, int info, int gamepadIndex)
		{
			this.Button = button;
			this.Type = type;
			this.Handler = handler;
			this.info = info;
			this.GamepadIndex = gamepadIndex;
		}

		public InputDevice Device { get { return InputDevice.Gamepad; } }
		public int Info { get { return info; } }
	}
}
