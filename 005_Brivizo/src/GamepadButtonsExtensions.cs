namespace Brivizo
{
	/// <summary>
	/// Extension methods for gamepad buttons.
	/// </summary>
	public static class GamepadButtonsExtensions
    {
		/// <summary>
		/// Gets a gamepad button name.
		/// </summary>
		public static string GetName<T>(this GamepadButtons button)
		{
			return GetName(button);
		}
        /// <summary>
        /// Gets a gamepad button name.
        /// </summary>
        public static string GetName(this GamepadButtons button)
        {
			// Face buttons and Select return fixed text. All other buttons, including the listed
			// shoulder and trigger cases, fall back to the enum's own name.
			switch (button)
			{
				case GamepadButtons.A:
					{
						return "A";
					}
				case GamepadButtons.B:
					{
						return "B";
					}
				case GamepadButtons.X:
					{
						return "X";
					}
				case GamepadButtons.Y:
					{
						return "Y";
					}
				case GamepadButtons.L:
				case GamepadButtons.R:
				case GamepadButtons.LTrigger:
				case GamepadButtons.RTrigger:
					{
						return EnumExtensions.GetName<GamepadButtons>(button);
					}
				case GamepadButtons.Select:
					{
						return "Select";
					}
			}
			return EnumExtensions.GetName<GamepadButtons>(button);
		}
	}
}
