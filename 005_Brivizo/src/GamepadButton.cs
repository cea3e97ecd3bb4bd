using System;

namespace Brivizo
{
	/// <summary>
	/// Represents a single gamepad button. Stores its state on this and the previous frame, which makes it easy to handle single presses that don't depend on FPS.
	/// </summary>
	public class GamepadButton
	{
		public double State; // current state, compared against the press threshold
		public double LastState; // state on previous frame
		public double RealTimeState;
		public readonly string Name;
		public readonly GamepadButtons Type;
		public static double DefaultPressThreshold = 0.2;
		/// <summary>
		/// The static default is copied when the button is built. Changing DefaultPressThreshold
		/// later does not affect existing buttons.
		/// </summary>
		private double pressThreshold = GamepadButton.DefaultPressThreshold;

		public GamepadButton(GamepadButtons button, string name)
		{
			this.Type = button;
			this.Name = name;
		}
		public override string ToString()
		{
			return this.Name;
		}
		public void SetPressThreshold(double value)
		{
			this.pressThreshold = value;
		}

		/// <summary>
		/// Inclusive comparison: with threshold 0.2, a state of 0.2 is pressed and 0.19 is not. A
		/// fresh press is IsPressed while WasPressed is false.
		/// </summary>
		public bool IsPressed
		{
			get
			{
				return (State >= pressThreshold);
			}
		}
		/// <summary>
		/// Uses the same threshold as IsPressed, so the two are compared on equal terms.
		/// </summary>
		public bool WasPressed
		{
			get
			{
				return (LastState >= pressThreshold);
			}
		}
	}
}
