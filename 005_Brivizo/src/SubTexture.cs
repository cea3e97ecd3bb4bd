namespace Brivizo
{
	/// <summary>
	/// A rectangular region of a texture, drawn as an image of its own. A region of a region lies
	/// within the same base texture.
	/// </summary>
	public class SubTexture
	{
		public SubTexture(Texture texture)
			: this(texture, new Rectangle(0, 0, texture.Width, texture.Height))
		{
		}

		public SubTexture(Texture texture, Rectangle region)
		{
			BaseTexture = texture;
			Source = region;
		}

		/// <summary>
		/// The region is given relative to the parent's top left corner.
		/// </summary>
		public SubTexture(SubTexture parent, Rectangle regionRelativeToParent)
			: this(parent.BaseTexture, new Rectangle(parent.Source.X + regionRelativeToParent.X, parent.Source.Y + regionRelativeToParent.Y,
				regionRelativeToParent.Width, regionRelativeToParent.Height))
		{
		}

		public Texture BaseTexture { get; private set; }

		/// <summary>
		/// The region in pixels of the base texture.
		/// </summary>
		public Rectangle Source { get; private set; }

		public int Width
		{
			get { return Source.Width; }
		}

		public int Height
		{
			get { return Source.Height; }
		}

		public bool Loaded
		{
			get { return BaseTexture.Loaded; }
		}

		/// <summary>
		/// Copies the pixels of a region given relative to this one, from the canvas the base texture
		/// kept.
		/// </summary>
		public CanvasPixelData GetPixelData(Rectangle region)
		{
			return new CanvasPixelData(BaseTexture.Canvas, new Rectangle(Source.X + region.X, Source.Y + region.Y, region.Width, region.Height));
		}
	}
}
