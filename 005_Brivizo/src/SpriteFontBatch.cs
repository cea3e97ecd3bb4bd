namespace Brivizo
{
	/// <summary>
	/// The SpriteBatch fonts draw with: glyphs from the atlas of a SpriteFontManager, coloured
	/// from top to bottom, and plain rectangles such as selection marks.
	/// </summary>
	public class SpriteFontBatch : SpriteBatch
	{
		bool pixelSnap;

		public SpriteFontBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice)
		{
		}

		/// <summary>
		/// Begin; with pixelSnap each glyph is moved to the nearest whole pixel.
		/// </summary>
		public void Begin(bool pixelSnap, BatchSortMode sortMode, TextureFilter filter, TextureWrap wrapping, Effect effect)
		{
			base.Begin(sortMode, filter, wrapping, effect);
			this.pixelSnap = pixelSnap;
		}

		public override void Begin(BatchSortMode sortMode = BatchSortMode.None, TextureFilter filter = TextureFilter.Linear, TextureWrap wrapping = TextureWrap.Repeat, Effect effect = null)
		{
			Begin(false, sortMode, filter, wrapping, effect);
		}

		/// <summary>
		/// Draws the glyph, or its outline for isStroke, over bounds.
		/// </summary>
		public void DrawGlyph(SpriteFontGlyph glyph, RectangleF bounds, HdrColor top, HdrColor bottom, bool isStroke)
		{
			var texture = isStroke ? glyph.StrokeTexture : glyph.Texture;
			if (texture == null)
				return;
			if (pixelSnap)
				bounds = new RectangleF(Calc.Round(bounds.X), Calc.Round(bounds.Y), bounds.Width, bounds.Height);
			Draw(texture, bounds, new HdrColors(top, top, bottom, bottom));
		}
	}
}
