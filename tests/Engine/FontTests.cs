using System;
using System.IO;
using System.Linq;
using Brivizo.FNAEXT;
using Brivizo.Gui;
using Brivizo.Text;
using SharpFont;
using Xunit;

namespace Brivizo.Tests.Engine
{
	[Collection("Window")]
	public class FontTests
	{
		const string FontFolder = "/usr/share/fonts/truetype/ttf-bitstream-vera/";

		static SpriteFont Vera(SpriteFontManager manager, string file = "Vera.ttf")
		{
			return new SpriteFont(manager, new Brivizo.Font(new FNAFontProvider(System.IO.File.ReadAllBytes(FontFolder + file))));
		}

		static Formatting Plain(double size, bool kerning = true)
		{
			return new Formatting(size, false, false, false, kerning, null);
		}

		/// <summary>
		/// The box of the pixels drawn (alpha above 0), as left, top, right, bottom; null for none.
		/// </summary>
		static Rectangle? Ink(byte[] pixels, int width, Func<Color, bool> drawn = null)
		{
			int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
			for (int i = 0; i < pixels.Length / 4; i++)
			{
				var c = OneFrame.Pixel(pixels, width, i % width, i / width);
				if (drawn != null ? drawn(c) : c.A > 0)
				{
					left = Math.Min(left, i % width);
					top = Math.Min(top, i / width);
					right = Math.Max(right, i % width + 1);
					bottom = Math.Max(bottom, i / width + 1);
				}
			}
			return right < 0 ? (Rectangle?)null : Rectangle.FromLTRB(left, top, right, bottom);
		}

		[Fact]
		public void TrueTypeTextIsMeasuredAndDrawnWhereItStands()
		{
			byte[] plain = null, outlined = null;
			double width = 0;
			OneFrame.Run(device =>
			{
				var manager = new SpriteFontManager(device, 256, 256);
				var font = new MultiFont(manager, new FontCollection(Vera(manager), Vera(manager, "VeraBd.ttf")));

				width = font.Measure("Hello", Plain(20)).Width;
				Assert.True(font.Measure("Hello world", Plain(20)).Width > width);
				Assert.True(font.Measure("AV", Plain(20)).Width < font.Measure("AV", Plain(20, false)).Width);
				Assert.True(font.Measure(Markup.Bold() + "Hello", Plain(20)).Width > width);
				Assert.Equal(2 * width, font.Measure("Hello", Plain(20), 2, true).Width, 6);

				var target = new RenderTarget(96, 40, false);
				using (device.SetRenderTarget(target, true))
				{
					font.Draw("Hello", Plain(20), 4, 26, Color.White);
					plain = OneFrame.ReadPixels(target);
					device.Clear();
					font.Draw("I", Plain(20), 4, 26, Color.White, true, Color.Red);
					outlined = OneFrame.ReadPixels(target);
				}
			});

			// The baseline at 26: capitals of Vera at 20 pixels stand about 15 pixels above it.
			var ink = Ink(plain, 96).Value;
			Assert.InRange(ink.Left, 4, 7);
			Assert.InRange(ink.Right, 4 + width - 3, 4 + width + 1);
			Assert.InRange(ink.Top, 9, 12);
			Assert.Equal(26, ink.Bottom);
			Assert.NotNull(Ink(plain, 96, c => c == Color.White));

			// The outline lies around the white stem, in red.
			var stem = Ink(outlined, 96, c => c.R > 200 && c.G > 200).Value;
			var outline = Ink(outlined, 96, c => c.R > 100 && c.G < 50).Value;
			Assert.True(outline.Left < stem.Left && outline.Right > stem.Right && outline.Top < stem.Top && outline.Bottom > stem.Bottom);
		}

		[Fact]
		public void ScreenStringWrapsWordsIntoLines()
		{
			var font = new MultiFont(null, new FontCollection(Vera(null)));
			var metrics = font.GetFontMetrics(Plain(20), 1);
			var oneTwo = font.Measure("one two", Plain(20)).Width;

			var text = new ScreenString(font, 20, "one two three\nfour", true) { MaxWidth = oneTwo + 5 };
			text.WordWrap();
			Assert.Equal(oneTwo, text.Width, 6);
			Assert.Equal(2 * metrics.Linespace + metrics.Linesize, text.Height, 6);
			Assert.Equal(8, text.IndexFromPosition(new Vector2(0, metrics.Linespace + 1), TextAlign.TopLeft));
			Assert.Equal(4, text.IndexFromPosition(new Vector2(font.Measure("one ", Plain(20)).Width + 1, 1), TextAlign.TopLeft));
			Assert.Equal(18, text.IndexFromPosition(new Vector2(1000, 1000), TextAlign.TopLeft));

			var selection = new TextSelection(text);
			var changes = 0;
			selection.OnChange += s => changes++;
			selection.InitialIndex = 8;
			selection.FinalIndex = 4;
			Assert.Equal("two ", selection.Text);
			selection.Clear();
			Assert.Equal(3, changes);
			Assert.Equal(0, selection.Length);

			// A word wider than a line is cut; unwrapped text keeps its lines.
			text = new ScreenString(font, 20, "abcdefghijklmnop", true) { MaxWidth = 60 };
			text.WordWrap();
			Assert.True(text.Width <= 60);
			Assert.True(text.Height > 2 * metrics.Linespace);
			text.Wrapped = false;
			text.WordWrap();
			Assert.Equal(metrics.Linesize, text.Height, 6);

			// Markup before an index shows in its formatting.
			text.Value = "a" + Markup.Bold() + "b";
			Assert.False(text.FormattingAtIndex(1).Bold);
			Assert.True(text.FormattingAtIndex(3).Bold);
		}

		[Fact]
		public void AFullAtlasGivesUpTheRegionUsedLongestAgo()
		{
			OneFrame.Run(device =>
			{
				var manager = new SpriteFontManager(device, 64, 64) { StrokeWidth = 0 };
				var font = Vera(manager).Font;
				var kept = manager.RequestGlyph(font, 'A', 20);
				kept.Region.LastUsed = Platform.Time + TimeSpan.FromHours(1);
				var first = manager.RequestGlyph(font, 'B', 20);
				SpriteFontGlyph glyph;
				uint c = 'C';
				while ((glyph = manager.RequestGlyph(font, c, 20)) != null)
					c++;
				Assert.Same(first, manager.RequestGlyph(font, 'B', 20));

				manager.InvalidateRegionLRU();
				Assert.True(first.Invalidated);
				Assert.False(kept.Invalidated);
				Assert.NotNull(manager.RequestGlyph(font, c, 20));

				// Text that needs more than the atlas holds is drawn in parts, to its end.
				var target = new RenderTarget(400, 32, false);
				using (device.SetRenderTarget(target, true))
				{
					new MultiFont(manager, new FontCollection(Vera(manager))).Draw("ABCDEFGHIJKLMNOPQRSTUVWXYZ", Plain(20), 0, 24, Color.White);
					Assert.True(Ink(OneFrame.ReadPixels(target), 400).Value.Right > 300);
				}

				// A bigger atlas starts again.
				manager.ResizeTexture(128, 128);
				Assert.True(kept.Invalidated);
				Assert.NotSame(kept, manager.RequestGlyph(font, 'A', 20));
			});
		}

		[Fact]
		public void DebugGraphPlotsItsCountsAndLabelsThem()
		{
			byte[] pixels = null;
			OneFrame.Run(device =>
			{
				var manager = new SpriteFontManager(device, 256, 256);
				DebugGraph.Init(device, new MultiFont(manager, new FontCollection(Vera(manager))));
				var graph = new DebugGraph(Color.Red, "fps");
				graph.Update(5);
				graph.Update(10);
				Assert.True(graph.Size.Height > 53 + 20);

				var target = new RenderTarget(DebugGraph.Width, graph.Size.Height, false);
				using (device.SetRenderTarget(target, true))
				{
					graph.Render(0, 0);
					pixels = OneFrame.ReadPixels(target);
				}
			});

			// The newest count on the right, at full height; the one before at half of it.
			Assert.Equal(Color.Red, OneFrame.Pixel(pixels, DebugGraph.Width, 209, 0));
			Assert.Equal(Color.Red, OneFrame.Pixel(pixels, DebugGraph.Width, 208, 25));
			Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(pixels, DebugGraph.Width, 208, 24));
			Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(pixels, DebugGraph.Width, 207, 49));
			// "10" and "fps" on the first line of text, "10 max" on the second.
			var text = Ink(pixels.Skip(DebugGraph.Width * 4 * 53).ToArray(), DebugGraph.Width).Value;
			Assert.True(text.Left < 5 && text.Right > DebugGraph.Width - 5);
		}

		[Fact]
		public void ABadFontFileIsRefused()
		{
			Assert.Throws<FreeTypeException>(() => new FNAFontProvider(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
		}
	}
}
