using System;
using System.IO;
using Brivizo.FNAEXT;
using SDL2;

namespace Brivizo
{
	/// <summary>
	/// An image in memory that can be drawn on and read, and turned into a Texture. The canvas
	/// owns its bitmap and frees it on Dispose.
	/// </summary>
	public class Canvas : IDisposable
	{
		SDLBitmap bitmap;

		/// <summary>
		/// A transparent canvas of the given size.
		/// </summary>
		public Canvas(int width, int height)
		{
			nint surface = SDL.SDL_CreateRGBSurface(0, width, height, 32, 0x000000FF, 0x0000FF00, 0x00FF0000, 0xFF000000);
			if (surface == 0)
				throw new OutOfMemoryException("SDL could not create a " + width + "x" + height + " canvas: " + SDL.SDL_GetError());
			bitmap = new SDLBitmap(surface);
		}

		public Canvas(SDLBitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		/// <summary>
		/// Decodes an image file held in memory. SDL_image tells the format from the data, so the
		/// MIME type is not needed to decode it; it names the data in the error.
		/// </summary>
		public static Canvas FromBinary(BinaryData data, string mimeType)
		{
			FNAPlatformEXT.Init();
			nint surface;
			using (var rw = new RWOps(new MemoryStream(((IBinaryDataDotNet)data).Data, 0, data.Length)))
			{
				surface = SDL_image.IMG_Load_RW(rw, 0);
			}
			if (surface == 0)
				throw new FileLoadException("SDL2 couldn't load Canvas from " + mimeType + " data: " + SDL.SDL_GetError());
			return new Canvas(new SDLBitmap(SDLBitmap.INTERNAL_convertSurfaceFormat(surface)));
		}

		public int Width
		{
			get { return bitmap.Width; }
		}

		public int Height
		{
			get { return bitmap.Height; }
		}

		/// <summary>
		/// The platform bitmap, an SDLBitmap.
		/// </summary>
		public object Bitmap
		{
			get { return bitmap; }
		}

		/// <summary>
		/// A context that draws into this canvas.
		/// </summary>
		public ICanvasContext CreateContext()
		{
			return new CanvasContext(bitmap);
		}

		/// <summary>
		/// A copy of all pixels.
		/// </summary>
		public CanvasPixelData GetPixelData()
		{
			return new CanvasPixelData(this);
		}

		/// <summary>
		/// Writes the pixels at the top left corner of the canvas.
		/// </summary>
		public void SetPixelData(CanvasPixelData data)
		{
			data.SetPixelData(this);
		}

		public void Dispose()
		{
			bitmap.Dispose();
		}
	}
}
