using System;
using Brivizo.OpenGL.WebGL;
using Xunit;

namespace Brivizo.Tests.Engine
{
	/// <summary>
	/// The tests that open a window run one at a time: SDL has one event queue per process and GL
	/// one current context per thread.
	/// </summary>
	[CollectionDefinition("Window", DisableParallelization = true)]
	public class WindowCollection
	{
	}

	/// <summary>
	/// Opens a window, runs the action once in the first frame's Render, and closes.
	/// </summary>
	class OneFrame : GameContainer
	{
		readonly Action<GraphicsDevice> render;

		OneFrame(Action<GraphicsDevice> render) : base(64, 64)
		{
			this.render = render;
		}

		public static void Run(Action<GraphicsDevice> render)
		{
			using (var game = new OneFrame(render))
				game.Run();
		}

		public override void Render(TimeSpan gameTime, TimeSpan elapsed)
		{
			render(GraphicsDevice);
			Close();
		}

		/// <summary>
		/// The pixels of the current render target, top row first, four bytes (RGBA) each.
		/// </summary>
		public static byte[] ReadPixels(RenderTarget target)
		{
			var bottomUp = new byte[target.Width * target.Height * 4];
			GL.ReadPixels(0, 0, target.Width, target.Height, GL.RGBA, GL.UNSIGNED_BYTE, bottomUp);
			var pixels = new byte[bottomUp.Length];
			int row = target.Width * 4;
			for (int y = 0; y < target.Height; y++)
				Array.Copy(bottomUp, (target.Height - 1 - y) * row, pixels, y * row, row);
			return pixels;
		}

		public static Color Pixel(byte[] pixels, int width, int x, int y)
		{
			int i = (y * width + x) * 4;
			return new Color(pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]);
		}
	}
}
