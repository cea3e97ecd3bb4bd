/*
 * Treats an event as held only when its gamepad button, or else its key, was pressed both last
 * frame and this one.
 */
using Brivizo;

namespace SuperBernieWorld
{
	public static class InputEventExtensions
	{
		public static bool IsHeld(this InputEvent e)
		{
			if (e.GamepadBind is GamepadBind gb)
			{
				var b = e.Gamepad[gb.Button];

				return b.IsPressed && b.WasPressed;
			}

			if (e.KeyBind is KeyBind kb)
				return kb.Key.LastState == KeyState.Pressed && kb.Key.State == KeyState.Pressed;
			
			return false;
		}
	}
}
