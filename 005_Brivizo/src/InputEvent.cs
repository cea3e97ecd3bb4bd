using System;
using System.Linq;

namespace Brivizo
{
	/// <summary>
	/// The class representing a focussed input vent which a %Widget can receive if it is focussed.
	/// An event is focussed if it is not used by another event handler.
	/// Attention: A Widget can only receive events by input devices if it is set in the View.receive array beforehand and MultipleGH is false.
	/// See MultipleGH.
	/// </summary>
	public class InputEvent
	{
		/// <summary>
		/// The bind that is triggered if the event arrived by an keyboard.
		/// </summary>
		public KeyBind? KeyBind;
		
		/// <summary>
		/// The bind that is triggered if the event arrived by an mouse.
		/// </summary>
		public MouseBind? MouseBind;

		/// <summary>
		/// The bind that is triggered if the event arrived by an gamepad.
		/// </summary>
		public GamepadBind? GamepadBind;

		/// <summary>
		/// The time of the game when the event happend.
		/// </summary>
		public readonly TimeSpan GameTime;

		/// <summary>
		/// The device of the event.
		/// </summary>
		public readonly InputDevice Device;

		/// <summary>
		/// Depending on the device, the info argument has different meanings:
		/// If the device is keyboard, the info argument is an integer representing a key.
		/// If the device is mouse, the info argument represents a button or axis of the mouse, but cannot be 0.
		/// If the device is gamepad, the info argument represents a button or axis of the gamepad.
		/// </summary>
		public readonly int Info;

		/// <summary>
		/// Depending on the device, the mode argument has different meanings:
		/// If the device is keyboard, the mode argument represents a mode; -1 for down, 0 for toggle, 1 for up.
		/// If the device is mouse, the mode argument is the value on the axis for the mouse.
		/// </summary>
		public readonly int Mode;

		/// <summary>
		/// The mouse position from the event.
		/// </summary>
		public readonly Mouse Mouse;

		/// <summary>
		/// The gamepad position from the event.
		/// </summary>
		public readonly Gamepad Gamepad;

		/// <summary>
		/// Shows if the shift button was pressed.
		/// </summary>
		public readonly bool Shift;

		/// <summary>
		/// Shows if the control button was pressed.
		/// </summary>
		public readonly bool Control;

		/// <summary>
		/// Shows if the alt button was pressed.
		/// </summary>
		public readonly bool Alt;

		/// <summary>
		/// Creates a new InputEvent with the given parameters.
		/// </summary>
		/// <param name='gameTime'>
		/// The time that the event happened.
		/// </param>
		/// <param name='device'>
		/// The device that generated the event.
		/// </param>
		/// <param name='info'>
		/// Information about the event itself.
		/// Depending on the event itself the meaning of the value is different.
		/// </param>
		/// <param name='mode'>
		/// Mode threw the event. See description for more details.
		/// </param>
		/// <param name='mouse'>
		/// Information about the mouse at the time of event.
		/// </param>
		/// <param name='shift'>
		/// If set to <c>true</c>, shift was pressed at the time the event happend.
		/// </param>
		/// <param name='control'>
		/// If set to <c>true</c>, control was pressed at the time the event happend.
		/// </param>
		/// <param name='alt'>
		/// If set to <c>true</c>, alt pressed.
		/// </param>
		public InputEvent(TimeSpan gameTime, InputDevice device, int info, int mode, Mouse mouse, bool shift, 
			bool control, bool alt)
			: this(gameTime, device, info, mode, mouse, null, shift, control, alt)
		{
		}

		/// <summary>
		/// Creates a new InputEvent with the given parameters.
		/// </summary>
		/// <param name='gameTime'>
		/// The time that the event happened.
		/// </param>
		/// <param name='device'>
		/// The device that generated the event.
		/// </param>
		/// <param name='info'>
		/// Information about the event itself.
		/// Depending on the event itself the meaning of the value is different.
		/// </param>
		/// <param name='mode'>
		/// Mode threw the event. See description for more details.
		/// </param>
		/// <param name='mouse'>
		/// Information about the mouse at the time of event.
		/// </param>
		/// <param name='gamepad'>
		/// Information about the gamepad at the time of event.
		/// </param>
		/// <param name='shift'>
		/// If set to <c>true</c>, shift was pressed at the time the event happend.
		/// </param>
		/// <param name='control'>
		/// If set to <c>true</c>, control was pressed at the time the event happend.
		/// </param>
		/// <param name='alt'>
		/// If set to <c>true</c>, alt was pressed at the time the event happend.
		/// </param>
		public InputEvent(TimeSpan gameTime, InputDevice device, int info, int mode, Mouse mouse,
			Gamepad gamepad, bool shift, bool control, bool alt)
		{
			// All fields set here are readonly, so an event's device, info, mode, time and
			// modifier state cannot change after construction; only the three bind fields stay
			// writable.
			this.GameTime = gameTime;
			this.Device = device;
			// Info and Mode are only meaningful together with Device: a keyboard Info is a key, a
			// mouse Info is a button or axis, and Mode is either a keyboard press state or a mouse
			// axis value.
			this.Info = info;
			this.Mode = mode;
			// Mouse is stored as given, with no null check, so whatever the caller passed is what
			// handlers receive.
			this.Mouse = mouse;
			// The shorter constructor passes null here, so Gamepad is null for keyboard and mouse
			// events built through it; check for null before reading gamepad state.
			this.Gamepad = gamepad;
			// The modifier flags record the state when the event was built and are not updated if
			// the keys change later.
			this.Shift = shift;
			this.Control = control;
			this.Alt = alt;
		}
	}

	/// <summary>
	/// Key input event is for text components.
	/// </summary>
	public class KeyInputEvent 
	{
		/// <summary>
		/// Button pressed.
		/// </summary>
		public readonly KeyboardButton Key;
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Brivizo.KeyInputEvent"/> prevent default.
		/// </summary>
		/// <value>
		/// <c>true</c> if prevent default; otherwise, <c>false</c>.
		/// </value>
		public bool PreventDefault {
			// PreventDefault starts false and is the only mutable state on this record, so any
			// handler that sets it affects every handler that reads the same instance afterwards.
			get; set;
		}
		
		/// <summary>
		/// The key is fixed at construction; a handler that wants a different key must create a new
		/// instance rather than change this one.
		/// </summary>
		public KeyInputEvent (KeyboardButton k)
		{
			this.Key = k;
		}
	}
}
