/*
 * Plots a bar graph of integer samples into a 210x50 canvas, uploads it to a texture, and draws it
 * with a SpriteBatch and font shared by all instances. Init must run before Render, because Render
 * uses the static batch. Without a loaded font, the text lines below the graph are skipped.
 */
using System;
using System.Linq;
using Brivizo.Collections;
using Brivizo.Gui;

namespace Brivizo
{
	public class DebugGraph
	{
		public const int Width = 210;
		public const int Height = 50;
		private static SpriteBatch batch;
		private static MultiFont font;
		
		private Canvas canvas;
		private Texture texture;
		private Buffer<int> counts;
		
		// ============================================================
		
		public static void Init(GraphicsDevice device, MultiFont fnt)
		{
			batch = new SpriteBatch(device);
			font = fnt;
		}

		public Color Color { get; set; }
		
		public string Label { get; set; }
		
		public bool SeparatePeriods { get; set; }

		public DebugGraph(Color color, string label = null)
		{
			canvas = new Canvas(Width, Height);
			texture = new Texture(canvas, true, false, false);
			counts = new Buffer<int>(canvas.Width);
			this.Color = color;
			this.Label = label;
			this.SeparatePeriods = true;
		}

		public void Update(int count)
		{
			counts.Add(count);
		}

		public void Render(int x, int y)
		{
			// A fresh zeroed buffer is filled on each call and written over the whole canvas, so
			// earlier bars are cleared.
			var pixels = new CanvasPixelData(canvas.Width, canvas.Height, 0);
			var max = counts.Count > 0 ? counts.Max() : 0;
			PlotGraph(pixels, counts, max);
			pixels.SetPixelData(canvas);
			texture.UpdateRegion(null);

			batch.Begin(BatchSortMode.None, TextureFilter.Linear, TextureWrap.Repeat);
			batch.Draw(texture, new Vector2(x, y), Brivizo.Color.White);

			batch.End();

			// The first sample is the one plotted in the rightmost column, and it is shown as the
			// current value.
			var maxDraw = counts.Count > 0 ? counts.First() : 0;
			DrawNumberAndLabel(maxDraw, max, x, y);
		}
		
		private void DrawNumberAndLabel(int mostRecent, int max, int x, int y)
		{
			if (font == null || !font.Loaded)
			{
				return;
			}
		
			// Text starts below the graph area and is right-aligned to the texture width.
			var textY = Height;
			var text = SeparatePeriods ? mostRecent.ToString(true) : mostRecent.ToStringInvariant();
			var formatting = new Formatting(12, false, false, false, true, Brivizo.Color.White);
			var size = font.Measure(text, formatting);
			font.Draw(text, formatting, x + texture.Width - size.Width, y + textY + 3 + size.Height);
			text = (SeparatePeriods ? max.ToString(true) : max.ToStringInvariant()) + " max";
			size = font.Measure(text, formatting);
			font.Draw(text, formatting, x + texture.Width - size.Width, y + textY + 3 + size.Height * 2);
			
			if (Label != null)
			{
				font.Draw(Label, formatting, x, y + textY + 3 + size.Height);
			}
		}
		
		private void PlotGraph(CanvasPixelData pixels, Buffer<int> buffer, double max)
		{
			var y0 = Height;
			var x = pixels.Width - 1;

			foreach (var count in buffer)
			{
				// Scales so that max fills 50 rows. With max 200, a count of 100 gives 25, which
				// fills rows 25 to 49. A zero height becomes 1, so every sample shows at least one
				// pixel.
				var value = max == 0 ? 1 : (count / max * 50).Round();
				if (value == 0) value = 1;
				for (int i = y0 - value; i < y0; i++)
				{
					pixels[x, i, 0] = this.Color.R;
					pixels[x, i, 1] = this.Color.G;
					pixels[x, i, 2] = this.Color.B;
					pixels[x, i, 3] = this.Color.A;
				}
				x--;
				// Stops once all 210 columns are used.
				if (x < 0) break;
			}
		}

		public Size Size
		{
			get
			{
				var formatting = new Formatting(12, false, false, false, true, Brivizo.Color.White);
				// The graph height plus a 3-pixel gap gives 53, plus two text lines when a font is
				// loaded.
				return new Size(DebugGraph.Width, (53 + (font != null && font.Loaded ? font.Measure("M", formatting, true).Height * 2 : 0)).Ceiling());
			}
		}
	}
}
