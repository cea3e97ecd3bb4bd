using System;
using System.IO;
using Brivizo.Gif;
using Xunit;

namespace Brivizo.Tests.Engine
{
	/// <summary>
	/// anim.gif is 8x8 with four global colors (red, green, blue, white) and loops 3 times. Frame 1
	/// (10/100 s, kept): top half red, bottom half green, (7, 7) white. Frame 2 (25/100 s, then
	/// restore previous): a blue 4x4 square at (2, 2) whose (3, 3) is transparent. Frame 3 (no
	/// graphic control): a 2x8 interlaced strip at the left with a local table, row y in color
	/// (30y, 255 - 30y, 100 + y).
	/// </summary>
	public class GifTests
	{
		static readonly string file = Path.Combine(Path.GetDirectoryName(typeof(GifTests).Assembly.Location), "Data", "anim.gif");

		static Color Pixel(GifFrame frame, int x, int y)
		{
			var data = frame.Image.GetPixelData();
			return new Color(data[x, y, 0], data[x, y, 1], data[x, y, 2], data[x, y, 3]);
		}

		[Fact]
		public void AnimatedGifDecodesFramesWithTimingTransparencyAndDisposal()
		{
			using (var gif = new AnimatedGif(new BinaryData(System.IO.File.ReadAllBytes(file))))
			{
				Assert.Equal(new[] { 8, 8, 3 }, new[] { gif.Width, gif.Height, gif.Frames.Count });
				Assert.True(gif.Loops);
				Assert.Equal(3, gif.RepeatCount);
				Assert.Equal(new[] { 10, 25, 0 }, gif.Frames.ConvertAll(f => f.Delay));
				Assert.Equal(TimeSpan.FromMilliseconds(350), gif.Duration);

				var first = gif.Frames[0];
				Assert.Equal(GifDisposalMethod.DoNotDispose, first.Disposal);
				Assert.Equal(Color.Red, Pixel(first, 0, 0));
				Assert.Equal(Color.Lime, Pixel(first, 0, 7));
				Assert.Equal(Color.White, Pixel(first, 7, 7));

				// drawn over frame 1; the transparent pixel shows it
				var second = gif.Frames[1];
				Assert.True(second.Transparency);
				Assert.Equal(GifDisposalMethod.RestorePrevious, second.Disposal);
				Assert.Equal(Color.Red, Pixel(second, 0, 0));
				Assert.Equal(Color.Blue, Pixel(second, 2, 2));
				Assert.Equal(Color.Red, Pixel(second, 3, 3));
				Assert.Equal(Color.Blue, Pixel(second, 5, 5));

				// frame 2 is disposed of, so frame 3 lies on frame 1
				var third = gif.Frames[2];
				Assert.Equal(Color.Red, Pixel(third, 2, 2));
				Assert.Equal(Color.White, Pixel(third, 7, 7));
				for (int y = 0; y < 8; y++)
					Assert.Equal(new Color(30 * y, 255 - 30 * y, 100 + y), Pixel(third, 1, y));
			}
		}

		[Fact]
		public void AnimatedGifRejectsNoGifAndBadImageData()
		{
			Assert.Throws<GifFormatException>(() => new AnimatedGif(new BinaryData(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A })));
			// header, screen and a black 4-color table, then a 1x1 image whose first code after the
			// clear code (4) is a table code (7)
			var badCode = new byte[40];
			var head = new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0x81, 0, 0 };
			var image = new byte[] { 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 1, 0x3C, 0, 0x3B };
			head.CopyTo(badCode, 0);
			image.CopyTo(badCode, 13 + 12);
			Assert.Throws<GifFormatException>(() => new AnimatedGif(new BinaryData(badCode)));
		}
	}
}
