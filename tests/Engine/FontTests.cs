using System;
using System.IO;
using System.Linq;
using Brivizo.Gui;
using Brivizo.Serialization;
using Brivizo.Text;
using Xunit;

namespace Brivizo.Tests.Engine
{
	/// <summary>
	/// Fonts load from the tests' Data folder, where the build puts Vera from Debian's
	/// ttf-bitstream-vera beside a small pixel font.
	/// </summary>
	[Collection("Window")]
	public class FontTests
	{
		static readonly string data = Path.Combine(Path.GetDirectoryName(typeof(FontTests).Assembly.Location), "Data");

		/// <summary>
		/// Loads in LoadContent, with a 256 pixel DefaultFontManager, then runs loaded in the first
		/// frame the content is in.
		/// </summary>
		class FontGame : GameContainer, IGuiContext
		{
			readonly Action<FontGame> load, loaded;

			FontGame(Action<FontGame> load, Action<FontGame> loaded) : base(64, 64)
			{
				this.load = load;
				this.loaded = loaded;
			}

			public override void LoadContent()
			{
				Content = new ContentManager(GraphicsDevice, data);
				GraphicsDevice.DefaultFontManager = new SpriteFontManager(GraphicsDevice, 256, 256);
				load(this);
			}

			public override void Render(TimeSpan gameTime, TimeSpan elapsed)
			{
				if (Content.LoadingContent)
				{
					if (gameTime.TotalSeconds > 10)
						throw new TimeoutException("The content did not load.");
					return;
				}
				loaded(this);
				Close();
			}

			public static void Run(Action<FontGame> load, Action<FontGame> loaded)
			{
				using (var game = new FontGame(load, loaded))
					game.Run();
			}

			/// <summary>
			/// Runs with Vera loaded.
			/// </summary>
			public static void Run(Action<FontGame, SpriteFont> loaded)
			{
				SpriteFont vera = null;
				Run(game => vera = game.Content.LoadFont("Vera.ttf"), game => loaded(game, vera));
			}
		}

		static Formatting Plain(double size, bool kerning = true)
		{
			return new Formatting(size, false, false, false, kerning, null);
		}

		/// <summary>
		/// Draws into a new target of the size and gives its pixels.
		/// </summary>
		static byte[] Draw(GraphicsDevice device, int width, int height, Action draw)
		{
			var target = new RenderTarget(width, height, false);
			using (device.SetRenderTarget(target, true))
			{
				draw();
				return OneFrame.ReadPixels(target);
			}
		}

		/// <summary>
		/// The box of the pixels that are drawn (alpha above 0, or as the test tells); null for none.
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
			SpriteFont vera = null, bold = null;
			FontGame.Run(game =>
			{
				vera = game.Content.LoadFont("Vera.ttf");
				bold = game.Content.LoadFont("VeraBd.ttf");
				Assert.False(vera.Loaded);
				Assert.Same(vera, game.Content.LoadFont("Vera.ttf"));
			}, game =>
			{
				var device = game.GraphicsDevice;
				Assert.Same(device.DefaultFontManager, vera.Manager);
				var font = new MultiFont(device.DefaultFontManager, new FontCollection(vera, bold));

				var width = font.Measure("Hello", Plain(20)).Width;
				Assert.True(font.Measure("Hello world", Plain(20)).Width > width);
				Assert.True(font.Measure("AV", Plain(20)).Width < font.Measure("AV", Plain(20, false)).Width);
				Assert.True(font.Measure(Markup.Bold() + "Hello", Plain(20)).Width > width);
				Assert.Equal(2 * width, font.Measure("Hello", Plain(20), 2, true).Width, 6);
				Assert.Equal(width, vera.Measure("Hello", 20).X, 6);

				var plain = Draw(device, 96, 40, () => font.Draw("Hello", Plain(20), 4, 26, Color.White));
				var outlined = Draw(device, 96, 40, () => font.Draw("I", Plain(20), 4, 26, Color.White, true, Color.Red));
				var centred = Draw(device, 96, 40, () => vera.DrawAligned("Hello", 20, new RectangleF(0, 0, 96, 40), new TextAlign(HAlign.Center, VAlign.Center),
					Color.White, Color.White, false, Color.Black, Color.Black));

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

				ink = Ink(centred, 96).Value;
				Assert.InRange(ink.Left + ink.Right, 96 - 3, 96 + 3);
				Assert.InRange(ink.Top + ink.Bottom, 40 - 10, 40);
			});
		}

		[Fact]
		public void ScreenStringWrapsWordsIntoLines()
		{
			FontGame.Run((game, vera) =>
			{
				var font = new MultiFont(vera.Manager, new FontCollection(vera));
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
			});
		}

		[Fact]
		public void AFullAtlasGivesUpTheRegionUsedLongestAgo()
		{
			FontGame.Run((game, vera) =>
			{
				var manager = new SpriteFontManager(game.GraphicsDevice, 64, 64) { StrokeWidth = 0 };
				var font = vera.Font;
				var kept = manager.RequestGlyph(font, 'A', 20);
				kept.Region.LastUsed = Platform.Time + TimeSpan.FromHours(1);
				var first = manager.RequestGlyph(font, 'B', 20);
				uint c = 'C';
				while (manager.RequestGlyph(font, c, 20) != null)
					c++;
				Assert.Same(first, manager.RequestGlyph(font, 'B', 20));

				manager.InvalidateRegionLRU();
				Assert.True(first.Invalidated);
				Assert.False(kept.Invalidated);
				Assert.NotNull(manager.RequestGlyph(font, c, 20));

				// Text that needs more than the atlas holds is drawn in parts, to its end.
				var pixels = Draw(game.GraphicsDevice, 400, 32, () =>
					new MultiFont(manager, new FontCollection(vera)).Draw("ABCDEFGHIJKLMNOPQRSTUVWXYZ", Plain(20), 0, 24, Color.White));
				Assert.True(Ink(pixels, 400).Value.Right > 300);

				// A bigger atlas starts again.
				manager.ResizeTexture(128, 128);
				Assert.True(kept.Invalidated);
				Assert.NotSame(kept, manager.RequestGlyph(font, 'A', 20));
			});
		}

		[Fact]
		public void PixelFontDrawsTheCellsOfItsAtlas()
		{
			PixelFont font = null;
			Texture atlas = null;
			byte[] pixels = null, selected = null, lacking = null;
			FontGame.Run(game =>
			{
				// Extension and premultiplied alpha given, the rest left to their defaults.
				font = game.Content.Load<PixelFont>("pixelfont", "png", true);
				atlas = game.Content.LoadTexture("pixelfont.png");
			}, game =>
			{
				Assert.Equal(18, font.Measure("AB", new Formatting(2, false, false, false, false, null), 1, false).Width);
				pixels = Draw(game.GraphicsDevice, 48, 24, () =>
				{
					font.Draw("AB Z", 2, 10, Color.Yellow, 1, false, 0, -1, false);
					font.Draw("A", 30, 10, Color.White, strokeColor: Color.Blue);
					font.DrawAligned("A", new Vector2(20, 14), Color.White, HAlign.Center, VAlign.Top, stroke: false, strokeColor: Color.Blue);
					font.DrawAligned("A", 40, 14, Color.White, HAlign.Center, VAlign.Top, strokeColor: Color.Blue);
				});
				// At size 2 the selection of B starts after A's 8 pixels and is B's 10 pixels wide.
				var selection = new TextSelection(null) { InitialIndex = 1, FinalIndex = 2 };
				selected = Draw(game.GraphicsDevice, 48, 24, () => font.Draw("AB", 0, 2, new Formatting(2, false, false, false, false, null), 1, 0, 12, HdrColor.White, HdrColor.White, false, null, null, selection, Color.Lime));
				// An outlined font with no '?' leaves out the characters it lacks.
				var json = Json.Parse("{\"ascent\": 4, \"descent\": -1, \"linegap\": 1, \"advance\": 1, \"glyphs\": [{\"chr\": \"A\", \"width\": 3}], \"stroke\": [{\"chr\": \"A\", \"width\": 5}]}");
				lacking = Draw(game.GraphicsDevice, 48, 24, () => new PixelFont(atlas, json).Draw("ZA", 2, 10, Color.White));
			});
			Assert.Equal(Rectangle.FromLTRB(8, 4, 18, 16), Ink(selected, 48, c => c == Color.Lime));
			Assert.Equal(Rectangle.FromLTRB(1, 6, 6, 11), Ink(lacking, 48));

			Func<int, int, Color> at = (x, y) => OneFrame.Pixel(pixels, 48, x, y);
			// Cells of five rows from the ascent above the baseline; B keeps its red, Z is drawn as '?'.
			Assert.Equal(Color.Yellow, at(2, 6));
			Assert.Equal(Color.Yellow, at(4, 10));
			Assert.Equal(Color.TransparentBlack, at(2, 5));
			Assert.Equal(Color.TransparentBlack, at(5, 8));
			Assert.Equal(Color.Red, at(6, 6));
			Assert.Equal(Color.Red, at(9, 10));
			Assert.Equal(Color.TransparentBlack, at(13, 8));
			Assert.Equal(Color.Yellow, at(14, 8));
			Assert.Equal(Color.Yellow, at(16, 8));
			// The outline cell is centred under the glyph, in the stroke colour times the text colour.
			Assert.Equal(Color.Blue, at(29, 8));
			Assert.Equal(Color.White, at(31, 8));
			Assert.Equal(Color.Blue, at(33, 8));
			// Aligned: centred on x, its top at y; the outline only when asked for.
			Assert.Equal(Color.TransparentBlack, at(17, 16));
			Assert.Equal(Color.White, at(18, 16));
			Assert.Equal(Color.Blue, at(37, 16));
			Assert.Equal(Color.White, at(38, 14));
		}

		[Fact]
		public void CanvasContextWritesTextIntoACanvas()
		{
			FontGame.Run((game, vera) =>
			{
				var canvas = new Canvas(64, 32);
				using (var context = (Brivizo.FNAEXT.CanvasContext)canvas.CreateContext())
				{
					context.DrawText(vera.Font, "Hi", Color.White, 20, new PointF(2, 24));
					context.StrokeText(vera.Font, "Hi", Color.Red, 20, new PointF(34, 24), 1.5);
				}
				var pixels = (byte[])canvas.GetPixelData();
				var text = Ink(pixels, 64, c => c == Color.White).Value;
				var outline = Ink(pixels, 64, c => c.R == 255 && c.G == 0 && c.A == 255).Value;
				Assert.InRange(text.Left, 2, 5);
				Assert.Equal(24, text.Bottom);
				Assert.True(outline.Left >= 32 && outline.Bottom > 24);
			});
		}

		[Fact]
		public void DebugGraphPlotsItsCountsAndLabelsThem()
		{
			FontGame.Run((game, vera) =>
			{
				DebugGraph.Init(game.GraphicsDevice, new MultiFont(vera.Manager, new FontCollection(vera)));
				var graph = new DebugGraph(Color.Red, "fps");
				graph.Update(5);
				graph.Update(10);
				Assert.True(graph.Size.Height > 53 + 20);
				var pixels = Draw(game.GraphicsDevice, DebugGraph.Width, graph.Size.Height, () => graph.Render(0, 0));

				// The newest count on the right, at full height; the one before at half of it.
				Assert.Equal(Color.Red, OneFrame.Pixel(pixels, DebugGraph.Width, 209, 0));
				Assert.Equal(Color.Red, OneFrame.Pixel(pixels, DebugGraph.Width, 208, 25));
				Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(pixels, DebugGraph.Width, 208, 24));
				Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(pixels, DebugGraph.Width, 207, 49));
				// "10" and "fps" on the first line of text, "10 max" on the second.
				var text = Ink(pixels.Skip(DebugGraph.Width * 4 * 53).ToArray(), DebugGraph.Width).Value;
				Assert.True(text.Left < 5 && text.Right > DebugGraph.Width - 5);
			});
		}

		[Fact]
		public void LabelsSizeAndDrawTheirTextWithTheContentFonts()
		{
			FontGame.Run((game, vera) =>
			{
				var font = new MultiFont(vera.Manager, new FontCollection(vera));
				game.Content.DefaultFont = font;
				game.Content.RegisterFont(new MultiFont(vera.Manager, new FontCollection(vera)), "Vera");
				var gui = new WidgetManager<FontGame>(game);
				var label = new Label(gui) { Text = "Hello", FontSize = 20, X = 4, Y = 2 };
				gui.AddChild(label);
				var pixels = Draw(game.GraphicsDevice, 96, 40, gui.Render);

				Assert.Same(font, label.SpriteFont);
				Assert.Equal(font.Measure("Hello", Plain(20)).Width, label.Width, 6);
				Assert.Equal(font.GetFontMetrics(Plain(20), 1).Linesize, label.Height, 6);
				var ink = Ink(pixels, 96).Value;
				Assert.True(ink.Left >= 4 && ink.Right <= 4 + label.Width + 1 && ink.Top >= 2 && ink.Bottom <= 2 + label.Height);

				// A fixed width wraps the words; a registered font is taken by name, and an unknown
				// name falls back to the default.
				label.AutoSize = AutoSizing.Height;
				label.Width = 50;
				label.Text = "one two three";
				label.Font = "Vera";
				gui.Layout(game);
				Assert.NotSame(font, label.SpriteFont);
				Assert.True(label.Height > 2 * font.GetFontMetrics(Plain(20), 1).Linespace);
				label.Font = "Missing";
				Assert.Same(font, label.SpriteFont);
			});
		}

		[Fact]
		public void MissingAndBadFontFilesFail()
		{
			FontGame.Run(game =>
			{
				Assert.Throws<FileLoadException>(() => game.Content.LoadFont("missing.ttf"));
				Assert.False(game.Content.LoadingContent);
			}, game => { });

			// A file that is no font fails in the frame that reads it.
			var error = Assert.Throws<FileLoadException>(() => FontGame.Run(game => game.Content.LoadFont("broken.png"), game => { }));
			Assert.Contains("broken.png", error.Message);
		}
	}
}
