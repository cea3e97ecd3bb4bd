/*
 * Draws a texture, a sub-texture of a sub-texture and a filled rectangle into small render targets
 * with nearest filtering. It reads the pixels back and checks each one against the source texel it
 * should show. A render target drawn again as a texture must come out unchanged. Broken image data
 * and a failing shader must raise exceptions whose messages name the cause.
 */
using System;
using System.IO;
using Brivizo.OpenGL.WebGL;
using Xunit;

namespace Brivizo.Tests.Engine
{
	[Collection("Window")]
	public class SpriteBatchTests
	{
		/// <summary>
		/// Alpha 128 makes premultiplication visible: red 255 becomes 128 when drawn.
		/// </summary>
		static readonly Color Translucent = new Color(255, 0, 0, 128);

		/// <summary>
		/// A canvas whose pixel (x, y) is (40x, 40y, 200, 255), but for a translucent red top left.
		/// </summary>
		static Canvas NumberedCanvas(int size)
		{
			var canvas = new Canvas(size, size);
			var data = new CanvasPixelData(size, size);
			for (int y = 0; y < size; y++)
				for (int x = 0; x < size; x++)
				{
					var c = x == 0 && y == 0 ? Translucent : new Color(40 * x, 40 * y, 200, 255);
					data[x, y, 0] = c.R;
					data[x, y, 1] = c.G;
					data[x, y, 2] = c.B;
					data[x, y, 3] = c.A;
				}
			canvas.SetPixelData(data);
			return canvas;
		}

		[Fact]
		public void TexturesAndRectanglesLandOnTheRightPixels()
		{
			byte[] drawn = null, copied = null;
			OneFrame.Run(device =>
			{
				var texture = new Texture(NumberedCanvas(2));
				var target = new RenderTarget(8, 8, false);
				var copy = new RenderTarget(8, 8, false);
				var batch = new SpriteBatch(device);

				using (device.SetRenderTarget(target, true))
				{
					batch.Begin(BatchSortMode.None, TextureFilter.Nearest, TextureWrap.Clamp);
					// The 2 by 2 texture is stretched to 4 by 4 pixels, so texel (x, y) covers
					// pixels 2x to 2x + 1.
					batch.Draw(texture, new RectangleF(0, 0, 4, 4), Color.White);
					// Covers only pixels x 4 to 7 and y 4 to 5, hence lime at (7, 5) and nothing
					// at (7, 6).
					batch.DrawRectangle(new RectangleF(4, 4, 4, 2), Color.Lime);
					batch.End();
					drawn = OneFrame.ReadPixels(target);
				}
				// Leaving the using block puts the default target back.
				Assert.Null(device.RenderTarget);

				// A render target drawn as a texture keeps its top at the top.
				device.SetRenderTarget(copy);
				batch.Begin(samplerState: TextureFilter.Nearest);
				batch.Draw(target, Vector2.Zero);
				batch.End();
				copied = OneFrame.ReadPixels(copy);
				device.SetRenderTarget(null);
			});

			// Scaled twice, premultiplied, over transparent black.
			Assert.Equal(new Color(128, 0, 0, 128), OneFrame.Pixel(drawn, 8, 1, 1));
			Assert.Equal(new Color(40, 0, 200, 255), OneFrame.Pixel(drawn, 8, 3, 0));
			Assert.Equal(new Color(0, 40, 200, 255), OneFrame.Pixel(drawn, 8, 0, 2));
			Assert.Equal(new Color(40, 40, 200, 255), OneFrame.Pixel(drawn, 8, 3, 3));
			Assert.Equal(Color.Lime, OneFrame.Pixel(drawn, 8, 7, 5));
			Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(drawn, 8, 7, 6));
			Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(drawn, 8, 5, 1));
			Assert.Equal(drawn, copied);
		}

		[Fact]
		public void ARegionOfARegionSamplesItsOwnTexels()
		{
			byte[] drawn = null;
			OneFrame.Run(device =>
			{
				var texture = new Texture(NumberedCanvas(4), true, false, false);
				var region = new SubTexture(texture, new Rectangle(1, 1, 3, 3));
				var inner = new SubTexture(region, new Rectangle(1, 0, 2, 2));
				// Nested sources add up: the region starts at (1, 1), so inner's (1, 0) is texel
				// (2, 1) of the texture.
				Assert.Equal(new Rectangle(2, 1, 2, 2), inner.Source);
				Assert.Equal(new Color(80, 40, 200, 255).Packed, BitConverter.ToInt32((byte[])inner.GetPixelData(new Rectangle(0, 0, 1, 1)), 0));

				var target = new RenderTarget(4, 4, false);
				var batch = new SpriteBatch(device);
				device.SetRenderTarget(target);
				device.Clear();
				batch.Begin(BatchSortMode.None, TextureFilter.Nearest);
				batch.Draw(inner, Vector2.Zero);
				// The source rectangle is relative to inner, so its (1, 1) is texel (3, 2), colour
				// (120, 80, 200, 255), placed at pixel (3, 3).
				batch.DrawSrc(inner, new RectangleF(1, 1, 1, 1), new Vector2(3, 3));
				batch.End();
				drawn = OneFrame.ReadPixels(target);
			});

			Assert.Equal(new Color(80, 40, 200, 255), OneFrame.Pixel(drawn, 4, 0, 0));
			// Pixel (1, 0) shows texel (3, 1) and pixel (0, 1) shows texel (2, 2); only inner's 2
			// by 2 pixels and (3, 3) are drawn.
			Assert.Equal(new Color(120, 40, 200, 255), OneFrame.Pixel(drawn, 4, 1, 0));
			Assert.Equal(new Color(80, 80, 200, 255), OneFrame.Pixel(drawn, 4, 0, 1));
			Assert.Equal(new Color(120, 80, 200, 255), OneFrame.Pixel(drawn, 4, 3, 3));
			Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(drawn, 4, 2, 2));
		}

		[Fact]
		public void BrokenImagesAndShadersReportWhy()
		{
			// Four bytes are not a PNG, and the message names the media type the data was read as.
			var notAnImage = Assert.Throws<FileLoadException>(() => Canvas.FromBinary(new BinaryData(new byte[] { 1, 2, 3, 4 }), "image/png"));
			Assert.Contains("image/png", notAnImage.Message);

			// The compile failure escapes Run as GraphicsDeviceException, whose message names the
			// shader and the undefined identifier.
			var broken = Assert.Throws<GraphicsDeviceException>(() => OneFrame.Run(device =>
				new Shader(device, GL.FRAGMENT_SHADER, "broken", "out vec4 fragColor;\nvoid main() { fragColor = undefinedColor; }\n")));
			Assert.Contains("Fragment shader 'broken' did not compile", broken.Message);
			Assert.Contains("undefinedColor", broken.Message);
		}
	}
}
