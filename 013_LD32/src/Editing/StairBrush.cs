/*
 * Paints stairs that join up with neighbouring stairs of the same kind. Reorient, given a drag's
 * start and end, sets UpDown. Draw then checks the two neighbours along the row (UpDown) or the
 * column (otherwise) and picks one of four tiles per theme from them. It writes that tile to map
 * layer 1, empties the cell elsewhere, and records StairsUD or StairsLR with the theme.
 */
using Brivizo;
using LD32.Json;

namespace LD32.Editing
{
	public class StairBrush : Brush, IAutoOrientBrush
	{
		public bool UpDown = true;
		
		/// <summary>
		/// Per theme, four pairs indexed by Draw's neighbour code q: 0 means no neighbour, 1 only
		/// the later one (x+1 or y+1), 2 only the earlier one, 3 both.
		/// </summary>
		private static readonly System.Collections.Generic.List<System.Collections.Generic.List<System.Tuple<int, int>>> stairTiles = new System.Collections.Generic.List<System.Collections.Generic.List<System.Tuple<int, int>>>
		{
			//first tile is Y, second is X
			new System.Collections.Generic.List<System.Tuple<int, int>>
			{
				new System.Tuple<int, int>(704, 768),
				new System.Tuple<int, int>(705, 769),
				new System.Tuple<int, int>(707, 771),
				new System.Tuple<int, int>(706, 770)
			},
			new System.Collections.Generic.List<System.Tuple<int, int>>
			{
				new System.Tuple<int, int>(711, 775),
				new System.Tuple<int, int>(712, 776),
				new System.Tuple<int, int>(714, 778),
				new System.Tuple<int, int>(713, 777)
			},
			new System.Collections.Generic.List<System.Tuple<int, int>>
			{
				new System.Tuple<int, int>(718, 782),
				new System.Tuple<int, int>(719, 783),
				new System.Tuple<int, int>(721, 785),
				new System.Tuple<int, int>(720, 784)
			},
			new System.Collections.Generic.List<System.Tuple<int, int>>
			{
				new System.Tuple<int, int>(725, 789),
				new System.Tuple<int, int>(726, 790),
				new System.Tuple<int, int>(728, 792),
				new System.Tuple<int, int>(727, 791)
			},
			new System.Collections.Generic.List<System.Tuple<int, int>>
			{
				new System.Tuple<int, int>(732, 796),
				new System.Tuple<int, int>(733, 797),
				new System.Tuple<int, int>(735, 799),
				new System.Tuple<int, int>(734, 798)
			},
			new System.Collections.Generic.List<System.Tuple<int, int>>
			{
				new System.Tuple<int, int>(739, 803),
				new System.Tuple<int, int>(740, 804),
				new System.Tuple<int, int>(742, 806),
				new System.Tuple<int, int>(741, 805)
			},
			new System.Collections.Generic.List<System.Tuple<int, int>>
			{
				new System.Tuple<int, int>(746, 810),
				new System.Tuple<int, int>(747, 811),
				new System.Tuple<int, int>(749, 813),
				new System.Tuple<int, int>(748, 812)
			},
			new System.Collections.Generic.List<System.Tuple<int, int>>
			{
				new System.Tuple<int, int>(753, 817),
				new System.Tuple<int, int>(754, 818),
				new System.Tuple<int, int>(756, 820),
				new System.Tuple<int, int>(755, 819)
			}
		};

		public override EditLayer GetDataLayer(LayerData data)
		{
			return data.FloorType;
		}
		
		public bool Reorient(int fromX, int fromY, int toX, int toY)
		{
			// Any drag that stays on the same row, including one that does not move, sets UpDown;
			// a change of row clears it. It always returns true.
			UpDown = toY == fromY;
			return true;
		}
		
		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			EnsureMapSize(data, level, x - 1, y - 1);
			EnsureMapSize(data, level, x + 1, y + 1);

			bool d = false, i = false;
			// UpDown looks left and right for StairsUD, otherwise up and down for StairsLR, so the
			// two kinds never join each other.
			if (UpDown)
			{
				if (data.FloorType[x - 1, y] == FloorType.StairsUD) d = true;
				if (data.FloorType[x + 1, y] == FloorType.StairsUD) i = true;
			}
			else
			{
				if (data.FloorType[x, y - 1] == FloorType.StairsLR) d = true;
				if (data.FloorType[x, y + 1] == FloorType.StairsLR) i = true;
			}

			// E.g. a StairsUD neighbour on the left only gives d true and i false, so q = 2; for
			// theme 0 with UpDown that picks 707.
			int q = (d ? 2 : 0) + (i ? 1 : 0);
			// Item1 is used for UpDown stairs and Item2 for the other kind.
			int tile = UpDown ? stairTiles[theme][q].Item1 : stairTiles[theme][q].Item2;

			level.Map.Layers[1][x, y] = tile;
			for (int j = 0; j < level.Map.Layers.Count; ++j)
			{
				LayerJson layer = level.Map.Layers[j];
				if (j != 1 && layer.Data != null)
					layer[x, y] = -1;
			}
			foreach (EditLayer layer in data.All)
			{
				if (layer != data.FloorType)
					layer.ClearTile(x, y);
			}
			
			data.FloorType[x, y] = UpDown ? FloorType.StairsUD : FloorType.StairsLR;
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
