/*
 * Places a pillar. It redraws the floor under the cell with the grass or tile brush when
 * Pillar.GetFloorType asks for one, then puts the theme's pillar tile on map layer 3. It records
 * Pillar in the pillar data and removes entities on the cell.
 */
using Brivizo;

namespace LD32.Editing
{
	public class PillarBrush : Brush
	{
		static readonly System.Collections.Generic.List<int> pillarTiles = new System.Collections.Generic.List<int>
		{
			708, 715, 722, 729, 736, 743, 750, 757
		};

		public override EditLayer GetDataLayer(LayerData data)
		{
			return data.PillarType;
		}

		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			// The floor brushes clear map layer 3 and the pillar data themselves, so they must run
			// before the pillar is written.
			FloorType floorType = Pillar.GetFloorType(data, PillarType.Pillar, x, y);
			if (floorType == FloorType.Grass)
				Brushes.GrassFloor.Draw(data, theme, level, scene, x, y);
			else if (floorType == FloorType.Tile)
				Brushes.TileFloor.Draw(data, theme, level, scene, x, y);
			
			level.Map.Layers[3][x, y] =
				pillarTiles[theme];
			
			for (int i = 0; i < level.Map.Layers.Count; ++i)
			{
				var layer = level.Map.Layers[i];
				// Layer 1 keeps the floor that was just drawn.
				if (i != 3 && i != 1 && layer.Data != null)
					layer[x, y] = -1;
			}
			foreach (EditLayer layer in data.All)
			{
				if (layer != data.PillarType && layer != data.FloorType)
					layer.ClearTile(x, y);
			}
			
			data.PillarType[x, y] = PillarType.Pillar;
			data.PillarType.Theme[x, y] = (byte)theme;
			
			Brushes.Erase.EraseEntities(scene, x, y);
		}

		public override int Layer
		{
			get
			{
				return 3;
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
