/*
 * Loads an image file through SDL_image into a surface handle converted to the expected format and
 * returns that handle, which ImageToCanvas later wraps as an SDLBitmap. On failure it records the
 * error on the result and returns null.
 */
using System.IO;
using Brivizo.FNAEXT;
using SDL2;

namespace Brivizo
{
	class FNAFileProvider : IFileProvider
	{
		public object LoadImage(FileResult res)
		{
			FNAPlatformEXT.Init();
		
			nint sdldata;
			
			using (var rw = new RWOps(File.OpenRead(res.Location)))
			{
				// Passing 0 means SDL does not free the RWops, so the using block disposes of it.
				sdldata = SDL_image.IMG_Load_RW(rw, 0);
			}
			
			if (sdldata == 0)
			{
				res.Error = new FileLoadException("SDL2 couldn't load Canvas from file '" + res.Location + "': " + SDL.SDL_GetError());
				return null;
			}

			sdldata = SDLBitmap.INTERNAL_convertSurfaceFormat(sdldata);
			return sdldata;
		}

		public Canvas ImageToCanvas(FileResult result)
		{
			return new Canvas(new SDLBitmap((nint) result.IntermediateValue));
		}
	}
}
