using System;
using System.Collections.Generic;
using Brivizo.FNAEXT;

namespace Brivizo
{
	/// <summary>
	/// Renders the glyphs of fonts on request into one atlas texture, white with the coverage as
	/// alpha, shared by every font drawn through it. The atlas is filled in shelves: rows as tall
	/// as the glyph that opened them, whose gaps lower glyphs take. With StrokeWidth above 0 each
	/// glyph comes with its outline beside it. When a glyph finds no room RequestGlyph gives null;
	/// InvalidateRegionLRU then frees the region used longest ago (Region.LastUsed, set by the
	/// drawing code), and more in that order until the glyph that found no room fits. The glyphs
	/// freed are Invalidated.
	/// </summary>
	public class SpriteFontManager
	{
		/// <summary>
		/// The place of one glyph in the atlas.
		/// </summary>
		public class Region
		{
			internal Region(Shelf shelf, Rectangle bounds)
			{
				Shelf = shelf;
				Bounds = bounds;
			}

			internal readonly Shelf Shelf;
			internal SpriteFontGlyph Glyph;
			internal (Font, uint, double) Key;

			public Rectangle Bounds { get; private set; }

			public TimeSpan LastUsed { get; set; }
		}

		internal class Shelf
		{
			public int Y, Height;
			public readonly List<Region> Regions = new List<Region>();
		}

		Texture texture;
		/// <summary>
		/// Top to bottom, each starting where the one before ends.
		/// </summary>
		List<Shelf> shelves = new List<Shelf>();
		Dictionary<(Font, uint, double), SpriteFontGlyph> glyphs = new Dictionary<(Font, uint, double), SpriteFontGlyph>();
		Size? missed;

		public SpriteFontManager(GraphicsDevice device, int width, int height)
		{
			StrokeWidth = 1;
			FontBatch = new SpriteFontBatch(device);
			texture = new Texture(new Canvas(width, height), true, false, false);
		}

		/// <summary>
		/// The radius of the outline in pixels at a size of 16 pixels per em; it grows with the size.
		/// </summary>
		public double StrokeWidth { get; set; }

		/// <summary>
		/// The batch the fonts of this manager draw with.
		/// </summary>
		public SpriteFontBatch FontBatch { get; private set; }

		public double GetStrokeSize(Font font, double fontSize)
		{
			return StrokeWidth * fontSize * font.Scale / 16;
		}

		/// <summary>
		/// The glyph of a character of the font at a size, rendered now unless it is in the atlas
		/// already; null when the atlas has no room for it.
		/// </summary>
		public SpriteFontGlyph RequestGlyph(Font font, uint chr, double size)
		{
			SpriteFontGlyph glyph;
			var key = (font, chr, size);
			if (glyphs.TryGetValue(key, out glyph))
				return glyph;

			int left, top, width, height;
			byte[] fill, stroke;
			((FNAFontProvider)font.Provider).RenderGlyph(chr, size * font.Scale, GetStrokeSize(font, size), out left, out top, out width, out height, out fill, out stroke);
			var region = Allocate(stroke == null ? width : width * 2, height);
			if (region == null)
			{
				missed = new Size(stroke == null ? width : width * 2, height);
				return null;
			}

			var pixels = new CanvasPixelData(region.Bounds.Width, height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					SetWhite(pixels, x, y, fill[y * width + x]);
					if (stroke != null)
						SetWhite(pixels, width + x, y, stroke[y * width + x]);
				}
			pixels.SetPixelData(texture.Canvas, new Point(region.Bounds.X, region.Bounds.Y));
			texture.UpdateRegion(region.Bounds);

			var metrics = font.GetFontMetrics(size);
			var lineSize = metrics.Linesize;
			glyph = new SpriteFontGlyph(font.GetGlyphMetrics(chr, size), left, top,
				Calc.Clamp((metrics.Ascent - top) / lineSize), Calc.Clamp((metrics.Ascent - top + height) / lineSize), region,
				new SubTexture(texture, new Rectangle(region.Bounds.X, region.Bounds.Y, width, height)),
				stroke == null ? null : new SubTexture(texture, new Rectangle(region.Bounds.X + width, region.Bounds.Y, width, height)));
			region.Glyph = glyph;
			region.Key = key;
			region.LastUsed = Platform.Time;
			glyphs[key] = glyph;
			return glyph;
		}

		static void SetWhite(CanvasPixelData pixels, int x, int y, byte alpha)
		{
			pixels[x, y, 0] = 255;
			pixels[x, y, 1] = 255;
			pixels[x, y, 2] = 255;
			pixels[x, y, 3] = alpha;
		}

		/// <summary>
		/// Frees the region used longest ago, and as many more in that order as the last glyph that
		/// found no room needs.
		/// </summary>
		public void InvalidateRegionLRU()
		{
			do
			{
				Region oldest = null;
				foreach (var shelf in shelves)
					foreach (var region in shelf.Regions)
						if (oldest == null || region.LastUsed < oldest.LastUsed)
							oldest = region;
				if (oldest == null)
					break;
				Free(oldest);
			}
			while (missed != null && FindShelf(missed.Value.Width, missed.Value.Height) == null);
			missed = null;
		}

		/// <summary>
		/// Starts the atlas again at a new size; every glyph is Invalidated.
		/// </summary>
		public void ResizeTexture(int width, int height)
		{
			foreach (var shelf in shelves)
				foreach (var region in shelf.Regions)
					region.Glyph.Invalidated = true;
			shelves.Clear();
			glyphs.Clear();
			missed = null;
			texture.Dispose();
			texture = new Texture(new Canvas(width, height), true, false, false);
		}

		void Free(Region region)
		{
			region.Glyph.Invalidated = true;
			glyphs.Remove(region.Key);
			region.Shelf.Regions.Remove(region);

			// Empty neighbours become one taller shelf, and an empty last shelf gives its rows back.
			for (int i = shelves.Count - 1; i > 0; i--)
				if (shelves[i].Regions.Count == 0 && shelves[i - 1].Regions.Count == 0)
				{
					shelves[i - 1].Height += shelves[i].Height;
					shelves.RemoveAt(i);
				}
			if (shelves.Count > 0 && shelves[shelves.Count - 1].Regions.Count == 0)
				shelves.RemoveAt(shelves.Count - 1);
		}

		int Bottom
		{
			get { return shelves.Count == 0 ? 0 : shelves[shelves.Count - 1].Y + shelves[shelves.Count - 1].Height; }
		}

		/// <summary>
		/// The x of the first gap at least width wide in the shelf, whose regions lie left to right;
		/// -1 for none.
		/// </summary>
		int FindGap(Shelf shelf, int width)
		{
			int x = 0;
			foreach (var region in shelf.Regions)
			{
				if (region.Bounds.X - x >= width)
					return x;
				x = region.Bounds.Right;
			}
			return texture.Width - x >= width ? x : -1;
		}

		/// <summary>
		/// The least tall shelf with room for the size, or a new one below the last.
		/// </summary>
		Shelf FindShelf(int width, int height)
		{
			Shelf best = null;
			foreach (var shelf in shelves)
				if (shelf.Height >= height && (best == null || shelf.Height < best.Height) && FindGap(shelf, width) >= 0)
					best = shelf;
			// A shelf over twice as tall as the glyph would waste its rows while there is room below.
			if ((best == null || best.Height > height * 2) && width <= texture.Width && Bottom + height <= texture.Height)
				best = new Shelf { Y = Bottom, Height = height };
			return best;
		}

		Region Allocate(int width, int height)
		{
			var shelf = FindShelf(width, height);
			if (shelf == null)
				return null;
			if (!shelves.Contains(shelf))
				shelves.Add(shelf);
			var region = new Region(shelf, new Rectangle(FindGap(shelf, width), shelf.Y, width, height));
			int index = 0;
			while (index < shelf.Regions.Count && shelf.Regions[index].Bounds.X < region.Bounds.X)
				index++;
			shelf.Regions.Insert(index, region);
			return region;
		}
	}
}
