using System;
using Brivizo;
using LD32.Editing;

namespace LD32
{
	/// <summary>
	/// The map editor's scene, in its plainest form: it shows the preview level of the editor's
	/// base pack. Nothing in the game starts it.
	/// </summary>
	public class MapEditorScene : Scene
	{
		readonly LevelScene preview;

		public MapEditorScene(Game game, int scale, LevelScene preview)
			: base(game, scale)
		{
			this.preview = preview;
		}

		/// <summary>
		/// A cell on which nothing is painted.
		/// </summary>
		public static bool IsClear(LayerData layers, int x, int y)
		{
			return layers.FloorType[x, y] == default(FloorType) && layers.WallType[x, y] == default(WallType) && layers.PillarType[x, y] == default(PillarType);
		}

		public override void Start(TimeSpan time)
		{
			base.Start(time);
			preview.Start(time);
		}

		/// <summary>
		/// Starts the preview anew.
		/// </summary>
		public void Reset(TimeSpan time)
		{
			preview.Start(time);
		}

		public override void Update(TimeSpan time)
		{
			preview.Update(time);
		}

		public override void Render(SpriteBatch batch, TimeSpan time)
		{
			preview.Render(batch, time);
		}

		public override void Dispose()
		{
			preview.Dispose();
		}
	}
}
