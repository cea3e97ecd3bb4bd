using System;
using Brivizo;
using Brivizo.Gui;
using Shards;

namespace Gui
{
	/// <summary>
	/// The GUI of Shards of Immortality, compiled at run time from this folder: the world map while
	/// and after it generates, and the tiles of the chunk picked on it. R regenerates the world; a
	/// click on the map picks a chunk.
	/// </summary>
	public class ShardsGui : WidgetManager<Container>, IShardsGui, IDisposable
	{
		public const int Margin = 16;
		public const int ViewSize = 512;

		private readonly MapView map;
		private readonly ChunkView chunk;
		private SpriteFont font;
		private bool disposed;

		public ShardsGui(Container game) : base(game)
		{
			map = new MapView(this, game);
			chunk = new ChunkView(this, game);
			AddChild(map);
			AddChild(chunk);

			// A reloaded GUI binds again; the binds of a disposed one do nothing.
			game.Input.Bind(Key.R, InputType.Press, e =>
			{
				if (!disposed)
				{
					game.Generate();
					chunk.Show(-1, -1);
				}
			});
			game.Input.Bind(MouseButtons.Left, InputType.Press, e =>
			{
				int x, y;
				if (!disposed && map.ChunkAt(e.Mouse.X, e.Mouse.Y, out x, out y))
				{
					chunk.Show(x, y);
				}
			});
		}

		public MapView Map { get { return map; } }

		/// <summary>
		/// Draws the widgets, then the text over them.
		/// </summary>
		public override void Render(IGuiContext context)
		{
			base.Render(context);

			if (font == null)
			{
				font = Context.Content.LoadFont("VeraBd.ttf");
			}
			if (!font.Loaded)
			{
				return;
			}
			Text("Shards of Immortality - R: new world, click the map: show a chunk", Margin, Margin + 8);
			Text(map.Status, Margin, Margin * 2 + 24 + ViewSize);
			Text(chunk.Status, Margin * 2 + ViewSize, Margin * 2 + 24 + ViewSize);
		}

		private void Text(string text, double x, double y)
		{
			font.Draw(text, 16, new Vector2(x, y), HdrColor.White, true);
		}

		public new void Dispose()
		{
			disposed = true;
			base.Dispose();
		}
	}
}
