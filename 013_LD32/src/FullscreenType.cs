/*
 * Window modes: Windowed at 0, Borderless at 1, Fullscreen at 2.
 */
namespace LD32
{
	public enum FullscreenType
	{
		Windowed = 0,
		Borderless = 1,
		Fullscreen = 2
	}
}
