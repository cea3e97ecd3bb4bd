/*
 * Draws the game container's world preview into a square view, or a progress bar while the preview
 * has no texture, and turns screen points into chunk coordinates. ChunkAt stores the chunk it hits
 * in PickedX and PickedY. RenderSelf outlines that chunk in red, and clears it on any frame with
 * no texture.
 */
using System;
using Brivizo;
using Brivizo.Gui;
using Shards;
using Shards.Environment;

namespace Gui
{
	/// <summary>
	/// The world preview, one pixel per chunk scaled to the view, with the picked chunk marked; a
	/// progress bar while the world generates.
	/// </summary>
	public class MapView : Widget
	{
		private readonly Container game;

		public MapView(IWidget parent, Container game) : base(parent)
		{
			this.game = game;
			X = ShardsGui.Margin;
			Y = ShardsGui.Margin + 24;
			Width = Height = ShardsGui.ViewSize;
		}

		/// <summary>
		/// -1 means nothing is picked.
		/// </summary>
		public int PickedX = -1, PickedY = -1;

		public string Status
		{
			get
			{
				var preview = game.WorldPreview;
				if (preview == null || preview.Progress == null)
				{
					return "";
				}
				// A progress object without a texture means the world is still generating;
				// Progress is a fraction from 0 to 1.
				if (preview.Texture == null)
				{
					return Calc.Floor(preview.Progress.Progress * 100) + "%: " + preview.Progress.Message;
				}
				return "World of " + preview.World.ChunkWidth + " x " + preview.World.ChunkHeight + " chunks";
			}
		}

		/// <summary>
		/// The chunk under a point of the screen, once the map is shown.
		/// </summary>
		public bool ChunkAt(int screenX, int screenY, out int chunkX, out int chunkY)
		{
			chunkX = chunkY = -1;
			var preview = game.WorldPreview;
			if (preview == null || preview.Texture == null || screenX < X || screenY < Y || screenX >= X + Width || screenY >= Y + Height)
			{
				return false;
			}
			// Scales the offset into the view by chunks per pixel: with Width 256 and 64 chunks, a
			// point 100 pixels in gives 100 * 64 / 256 = 25.
			chunkX = (int)((screenX - X) * preview.World.ChunkWidth / Width);
			chunkY = (int)((screenY - Y) * preview.World.ChunkHeight / Height);
			PickedX = chunkX;
			PickedY = chunkY;
			return true;
		}

		public override void RenderSelf(IGuiContext context)
		{
			var area = new RectangleF(X, Y, Width, Height);
			var preview = game.WorldPreview;
			SpriteBatch.DrawRectangle(new RectangleF(X - 2, Y - 2, Width + 4, Height + 4), Color.Gray);
			if (preview == null || preview.Texture == null)
			{
				SpriteBatch.DrawRectangle(area, Color.Black);
				var done = preview != null && preview.Progress != null ? preview.Progress.Progress : 0;
				// The bar spans (Width - 32) * done pixels, inset 16 on each side: Width 256 and
				// done 0.5 give 112.
				SpriteBatch.DrawRectangle(new RectangleF(X + 16, Y + Height / 2 - 8, (Width - 32) * done, 16), Color.OfficeGreen);
				PickedX = PickedY = -1;
				return;
			}
			SpriteBatch.Draw(preview.Texture, area, Color.White);
			if (PickedX >= 0)
			{
				// The side of one chunk in pixels, used for both axes.
				double cell = Width / preview.World.ChunkWidth;
				SpriteBatch.DrawRectangle(new RectangleF(X + PickedX * cell - 2, Y + PickedY * cell - 2, cell + 4, cell + 4), Color.Red);
			}
		}
	}
}
