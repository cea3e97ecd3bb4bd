using System;
using Brivizo.Gui;

namespace Brivizo.GuiLibrary
{
	/// <summary>
	/// Draws a texture. With ClipContents, a texture drawn at its own size is cut at the widget's
	/// edges.
	/// </summary>
	public class Image : Widget
	{
		private SubTexture texture;

		public Image(IWidget parent) : base(parent)
		{
		}

		/// <summary>
		/// A side of the widget still at 0 when a texture is set takes the texture's size.
		/// </summary>
		public SubTexture Texture
		{
			get { return texture; }
			set
			{
				texture = value;
				if (value != null)
				{
					if (Width == 0)
					{
						Width = value.Width;
					}
					if (Height == 0)
					{
						Height = value.Height;
					}
				}
			}
		}

		public ImageFit Fit { get; set; }
		public bool ClipContents { get; set; }

		public override void RenderSelf(IGuiContext context)
		{
			base.RenderSelf(context);
			if (Texture == null)
			{
				return;
			}
			if (Fit == ImageFit.stretch)
			{
				SpriteBatch.Draw(Texture, DrawBounds, Color);
			}
			else if (!ClipContents)
			{
				SpriteBatch.Draw(Texture, ScreenPos, Color);
			}
			else
			{
				double width = Math.Min(Width, Texture.Width), height = Math.Min(Height, Texture.Height);
				if (width > 0 && height > 0)
				{
					SpriteBatch.DrawSrc(Texture, new RectangleF(0, 0, width, height), ScreenPos, Color);
				}
			}
		}
	}
}
