using SDL2;

namespace Brivizo.FNAEXT
{
	/// <summary>
	/// Starts SDL (video, events, game controllers) and SDL_image's decoders once per process.
	/// Safe to call from any thread and any number of times.
	/// </summary>
	public static class FNAPlatformEXT
	{
		static readonly object initLock = new object();
		static bool initialized;

		public static void Init()
		{
			lock (initLock)
			{
				if (initialized)
					return;
				if (SDL.SDL_Init(SDL.SDL_INIT_VIDEO | SDL.SDL_INIT_EVENTS | SDL.SDL_INIT_GAMECONTROLLER) != 0)
					throw new GraphicsDeviceException("SDL could not start: " + SDL.SDL_GetError());
				SDL_image.IMG_Init(SDL_image.IMG_InitFlags.IMG_INIT_PNG | SDL_image.IMG_InitFlags.IMG_INIT_JPG);
				initialized = true;
			}
		}
	}
}
