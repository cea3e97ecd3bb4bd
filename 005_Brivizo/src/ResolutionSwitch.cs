/*
 * Holds a requested screen mode and the width and height that go with it.
 */
namespace Brivizo
{
	class ResolutionSwitch
	{
		public int Width;
		public int Height;
		public ScreenState Fullscreen;

		public ResolutionSwitch(ScreenState fullscreen, int width, int height)
		{
			Fullscreen = fullscreen;
			Width = width;
			Height = height;
		}
	}
}
