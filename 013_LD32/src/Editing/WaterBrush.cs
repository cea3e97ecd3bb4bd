/*
 * Paints water by writing tile 4 * 256 = 1024 to map layer 0 whatever the theme. It empties the
 * cell in every other map layer, including layer 1, and in the wall and pillar data. It then
 * records Water with the theme and erases entities there.
 */
using Brivizo;
using LD32.Json;

namespace LD32.Editing
{
	public class WaterBrush : Brush
	{
		public override EditLayer GetDataLayer(LayerData data)
		{
			return data.FloorType;
		}

		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			EnsureMapSize(data, level, x - 1, y - 1);
			EnsureMapSize(data, level, x + 1, y + 1);

			level.Map.Layers[0][x, y] = 4 * 256;
			for (int i = 0; i < level.Map.Layers.Count; ++i)
			{
				LayerJson layer = level.Map.Layers[i];
				if (i != 0 && layer.Data != null)
					layer[x, y] = -1;
			}
			foreach (EditLayer layer in data.All)
			{
				if (layer != data.FloorType)
					layer.ClearTile(x, y);
			}
			
			data.FloorType[x, y] = FloorType.Water;
			data.FloorType.Theme[x, y] = (byte)theme;
			
			Brushes.Erase.EraseEntities(scene, x, y);
		}

		public override int Layer
		{
			get
			{
				return 1;
			}
		}
		public override bool VerticallyArranged
		{
			get
			{
				return false;
			}
		}
	}
}
