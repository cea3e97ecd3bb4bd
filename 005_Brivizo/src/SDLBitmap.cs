using System;
using SDL2;

namespace Brivizo
{
	/// <summary>
	/// An SDL surface in the engine's pixel format: 32 bits, bytes R, G, B, A in memory. The bitmap
	/// owns the surface and frees it on Dispose.
	/// </summary>
	public class SDLBitmap : IDisposable
	{
		public nint bitmap;

		public SDLBitmap(nint surface)
		{
			bitmap = surface;
		}

		public unsafe int Width
		{
			get { return ((SDL.SDL_Surface*)bitmap)->w; }
		}

		public unsafe int Height
		{
			get { return ((SDL.SDL_Surface*)bitmap)->h; }
		}

		/// <summary>
		/// Converts a surface SDL_image decoded to the engine's pixel format, freeing the original.
		/// A surface already in that format is returned as it is.
		/// </summary>
		public static unsafe IntPtr INTERNAL_convertSurfaceFormat(IntPtr surface)
		{
			var format = (SDL.SDL_PixelFormat*)((SDL.SDL_Surface*)surface)->format;
			if (format->format == SDL.SDL_PIXELFORMAT_ABGR8888)
				return surface;
			IntPtr converted = SDL.SDL_ConvertSurfaceFormat(surface, SDL.SDL_PIXELFORMAT_ABGR8888, 0);
			SDL.SDL_FreeSurface(surface);
			return converted;
		}

		public void Dispose()
		{
			if (bitmap == 0)
				return;
			SDL.SDL_FreeSurface(bitmap);
			bitmap = 0;
		}
	}
}
