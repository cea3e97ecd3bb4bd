/*
 * Paints stream cells and the grate edge tiles around them. Reorient turns a drag into Direction.
 * Draw writes that direction's stream tile to map layer 0, empties every other map layer and
 * non-floor edit layer, records Stream and erases entities. DrawEdge sets layer 1 of a stream or
 * water cell from the cell above it, and GetTileIndex and DirectionFromTile convert between
 * directions and stream tile ids.
 */
using Brivizo;
using LD32.Json;

namespace LD32.Editing
{
	public class StreamBrush : Brush, IAutoOrientBrush
	{
		public Direction Direction = Direction.DirNone;
		
		/// <summary>
		/// Indexed [x wrapped to 8, y wrapped to 8]; each row and each column holds exactly one
		/// true.
		/// </summary>
		public static bool[,] GratePattern = new bool[,]
		{
			{ true,  false, false, false, false, false, false, false },
			{ false, false, false, false, false, true,  false, false },
			{ false, true,  false, false, false, false, false, false },
			{ false, false, false, true,  false, false, false, false },
			{ false, false, true,  false, false, false, false, false },
			{ false, false, false, false, false, false, false, true },
			{ false, false, false, false, true,  false, false, false },
			{ false, false, false, false, false, false, true,  false }
		};
		public static bool[,] GratePatternWater = new bool[,]
		{
			{ true,  true,  false, false },
			{ false, false, false, false },
			{ false, false, true,  true },
			{ false, false, false, false }
		};
		
		public override EditLayer GetDataLayer(LayerData data)
		{
			return data.FloorType;
		}
		
		public bool Reorient(int fromX, int fromY, int toX, int toY)
		{
			// Horizontal movement wins over vertical; with no movement Direction is unchanged and
			// false is returned.
			if (toX > fromX)
			{
				Direction = Direction.DirRight;
				return true;
			}
			else if (toX < fromX)
			{
				Direction = Direction.DirLeft;
				return true;
			}
			else if (toY > fromY)
			{
				Direction = Direction.DirDown;
				return true;
			}
			else if (toY < fromY)
			{
				Direction = Direction.DirUp;
				return true;
			}
			return false;
		}
		
		public void DrawEdge(LayerData data, Level level, int x, int y)
		{
			if (data.FloorType[x, y] != FloorType.Stream && data.FloorType[x, y] != FloorType.Water) return;

			int t = 0;
			// The theme comes from the last layer in All order that has something above the cell,
			// so pillar beats wall beats floor; it stays 0 if none has.
			foreach (EditLayer layer in data.All)
				if (!layer.IsNone(x, y - 1))
					t = layer.Theme[x, y - 1];
			
			// Stream, water or a drain above means no edge here, so layer 1 is emptied.
			if (data.FloorType[x, y - 1] == FloorType.Stream || data.FloorType[x, y - 1] == FloorType.Water || data.FloorType[x, y - 1].HasFlag(FloorType.Drain))
			{
				level.Map.Layers[1][x, y] = -1;
				return;
			}
			
			// A stream cell with no stream above, left or right always gets the second tile;
			// otherwise the pattern decides, and water cells use the 4x4 water pattern.
			bool ns = data.FloorType[x, y] != FloorType.Water &&
				(data.FloorType[x, y - 1] != FloorType.Stream
				&& data.FloorType[x - 1, y] != FloorType.Stream
				&& data.FloorType[x + 1, y] != FloorType.Stream);
			bool[,] pattern = data.FloorType[x, y] == FloorType.Water ? GratePatternWater : GratePattern;
			if (!ns)
			{
				int px = Calc.Wrap(x, pattern.GetLength(0));
				int py = Calc.Wrap(y, pattern.GetLength(1));
				ns = pattern[px, py];
			}

			// E.g. theme 2 with ns true gives 836 + 14 + 1 = 851.
			level.Map.Layers[1][x, y] = 836 + t * 7 + (ns ? 1 : 0);
			data.FloorType.Theme[x, y] = (byte)t;
		}
		
		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			EnsureMapSize(data, level, x - 1, y - 1);
			EnsureMapSize(data, level, x + 1, y + 1);

			level.Map.Layers[0][x, y] = GetTileIndex(Direction);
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
			
			data.FloorType[x, y] = FloorType.Stream;
			data.FloorType.Theme[x, y] = (byte)theme;
			
			Brushes.Erase.EraseEntities(scene, x, y);
		}

		public static int GetTileIndex(Direction dir)
		{
			return 960 + GetTileOffset(dir);
		}
		
		/// <summary>
		/// Each direction owns five ids from 960 upward; DirNone maps to 960 in GetTileIndex and so
		/// reads back as DirRight.
		/// </summary>
		public static Direction DirectionFromTile(int tile)
		{
			if (tile >= 960 && tile < 965) return Direction.DirRight;
			if (tile >= 965 && tile < 970) return Direction.DirDown;
			if (tile >= 970 && tile < 975) return Direction.DirLeft;
			if (tile >= 975 && tile < 980) return Direction.DirUp;
			return Direction.DirNone;
		}

		public static int GetTileOffset(Direction dir)
		{
			switch (dir)
			{
				default: return 0;
				case Direction.DirDown: return 5;
				case Direction.DirLeft: return 10;
				case Direction.DirUp: return 15;
			}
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
