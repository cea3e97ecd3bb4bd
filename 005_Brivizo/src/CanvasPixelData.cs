/*
 * Copies 4-byte-per-pixel rectangles between the SDL surface behind a Canvas and a managed byte
 * array, and allows per-channel reads and writes in between. Reading and writing both lock the
 * surface, copy row by row, then unlock it. Rows in the array are Stride bytes apart.
 */
using Brivizo.Collections;
using SDL2;
using System;
using System.Runtime.InteropServices;

namespace Brivizo
{
	public class CanvasPixelData
	{
		public static readonly CanvasPixelDataInternalLayout InternalLayout;
		
		private byte[] data;
		
		// ============================================================
		
		public CanvasPixelData(int width, int height, int stride = 0) : this(width, height)
		{
			// A stride of zero or less means tightly packed rows. For example, width 10 gives 40
			// bytes per row.
			if (stride <= 0)
			{
				this.stride = width * 4;
			}
			else
			{
				this.stride = stride;
			}
			// Width and Height were already set by the protected constructor this one chains to.
			data = new byte[height * this.stride];
		}
		
		public CanvasPixelData(Canvas canvas) : this(canvas, new Rectangle(0, 0, canvas.Width, canvas.Height))
		{
		}
		
		/// <summary>
		/// Only the right and bottom edges are clipped to the canvas. On a 100-wide canvas, Left 90
		/// with width 20 gives Right 110, which becomes 100, leaving width 10.
		/// </summary>
		public CanvasPixelData(Canvas canvas, Rectangle rect) : this(rect.Width, rect.Height)
		{
			// Limit width and height to available area in original texture
			rect = Rectangle.FromLTRB(rect.Left, rect.Top, Math.Min(canvas.Width, rect.Right), Math.Min(canvas.Height, rect.Bottom));
			Width = rect.Width;
			Height = rect.Height;
		
			nint surfacePointer = ((SDLBitmap) canvas.Bitmap).bitmap;
			SDL2.SDL.SDL_LockSurface(surfacePointer);
			
			unsafe
			{
				var s = (SDL.SDL_Surface*) surfacePointer;

				stride = Width * 4;
				data = new byte[Height * stride];
				// Surface rows are addressed canvas.Width * 4 bytes apart.
				var srcPitch = canvas.Width * 4;
				for (int y = 0; y < Height; y++)
				{
					var srcY = rect.Top + y;
					Marshal.Copy(s->pixels + srcY * srcPitch + rect.Left * 4, data, y * stride, Width * 4);
				}
			}
			
			SDL2.SDL.SDL_UnlockSurface(surfacePointer);
		}
		
		public void SetPixelData(Canvas canvas, Point pos)
		{
			// Only the right and bottom edges are checked against the target canvas.
			if (pos.X + Width > canvas.Width)
			{
				throw new InvalidOperationException("CanvasPixelData width exceeds Canvas width.");
			}
			
			if (pos.Y + Height > canvas.Height)
			{
				throw new InvalidOperationException("CanvasPixelData height exceeds Canvas height.");
			}
		
			nint surfacePointer = ((SDLBitmap) canvas.Bitmap).bitmap;
			SDL2.SDL.SDL_LockSurface(surfacePointer);
			
			unsafe
			{
				var s = (SDL.SDL_Surface*) surfacePointer;

				var destPitch = canvas.Width * 4;
				for (int y = 0; y < Height; y++)
				{
					var destY = pos.Y + y;
					var destPtr = s->pixels + destY * destPitch + pos.X * 4;
					Marshal.Copy(data, y * stride, destPtr, Width * 4);
				}
			}

			SDL2.SDL.SDL_UnlockSurface(surfacePointer);
		}
		
		public ByteArray ToByteArray()
		{
			return new ByteArray(data);
		}
		
		// ============================================================
		
		public static explicit operator byte[](CanvasPixelData data)
		{
			// Returns the internal array itself, so writes to the result change this object's
			// pixels.
			return data.data;
		}
		
		// ============================================================
		
		public readonly int Width;
		
		public readonly int Height;
		
		/// <summary>
		/// Indexes by y * stride + x * 4 + channel. With stride 40, pixel (2, 1) channel 3 is byte
		/// 51. Only the array bounds limit the index.
		/// </summary>
		public byte this[int x, int y, int rgbaChannel]
		{
			get => data[y * stride + x * 4 + rgbaChannel];
			set => data[y * stride + x * 4 + rgbaChannel] = value;
		}
		
		/// <summary>
		/// Sets only the size. The caller must set stride and data.
		/// </summary>
		protected CanvasPixelData(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public void SetPixelData(Canvas canvas)
		{
			this.SetPixelData(canvas, Point.Zero);
		}

		// ============================================================
		
		private CanvasPixelDataInternalLayout layout => InternalLayout;
		
		private int stride;
		public int Stride => stride;
	}
}
