/*
 * Paints carpet. It picks a blob autotile from which of the eight neighbouring cells already hold
 * carpet and writes it to map layer 1. It then empties the cell in every other map and edit layer
 * and records Carpet plus the theme in the floor data.
 */
using Brivizo;
using LD32.Json;

namespace LD32.Editing
{
	public class CarpetBrush : Brush
	{
		/// <summary>
		/// First tile of each theme's blob block; theme indexes this list, so themes 0 to 7 are
		/// valid.
		/// </summary>
		static readonly System.Collections.Generic.List<int> firstBlobIndex = new System.Collections.Generic.List<int> { 0, 7, 14, 21, 28, 35, 42, 49 };
		
		public override EditLayer GetDataLayer(LayerData data)
		{
			return data.FloorType;
		}

		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			EnsureMapSize(data, level, x - 1, y - 1);
			EnsureMapSize(data, level, x + 1, y + 1);

			// Neighbours are passed clockwise from the top-left: NW, N, NE, E, SE, S, SW, W.
			Point offset = Blobs.Default.GetOffset(
				data.FloorType[x - 1, y - 1] == FloorType.Carpet,
				data.FloorType[x    , y - 1] == FloorType.Carpet,
				data.FloorType[x + 1, y - 1] == FloorType.Carpet,
				data.FloorType[x + 1, y    ] == FloorType.Carpet,
				data.FloorType[x + 1, y + 1] == FloorType.Carpet,
				data.FloorType[x    , y + 1] == FloorType.Carpet,
				data.FloorType[x - 1, y + 1] == FloorType.Carpet,
				data.FloorType[x - 1, y    ] == FloorType.Carpet
			);
			// Offset rows are 64 tiles apart; e.g. theme 2 with offset (3,1) gives 14 + 3 + 64 =
			// 81.
			int tile = firstBlobIndex[theme] + offset.X + offset.Y * 64;

			level.Map.Layers[1][x, y] = tile;
			for (int i = 0; i < level.Map.Layers.Count; ++i)
			{
				LayerJson layer = level.Map.Layers[i];
				if (i != 1 && layer.Data != null)
					layer[x, y] = -1;
			}
			foreach (EditLayer layer in data.All)
			{
				if (layer != data.FloorType)
					layer.ClearTile(x, y);
			}
			
			data.FloorType[x, y] = FloorType.Carpet;
			data.FloorType.Theme[x, y] = (byte)theme;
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
