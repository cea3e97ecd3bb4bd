namespace Brivizo
{
	/// <summary>
	/// How the game window fills the screen. FullScreen changes the display mode to the window
	/// size; BorderlessWindow covers the desktop at its own mode.
	/// </summary>
	public enum ScreenState
	{
		WindowedMode = 0,
		FullScreen = 1,
		BorderlessWindow = 2,

		Windowed = WindowedMode,
		Fullscreen = FullScreen,
		Borderless = BorderlessWindow,
	}
}
