/*
 * Paints grass floor with three tile variants per theme. The variant comes from a 256 by 256 table
 * that the static constructor fills once, looked up by the cell's coordinates wrapped to the
 * table. Draw writes the tile to map layer 1, empties the cell in the other map and edit layers,
 * and records Grass and the theme.
 */
using System.Collections.Generic;
using Brivizo;
using LD32.Json;

namespace LD32.Editing
{
	public class GrassFloorBrush : Brush
	{
		/// <summary>
		/// One list per theme; the inner index is the variant 0, 1 or 2 taken from randomTiles.
		/// </summary>
		static readonly List<List<int>> grassTiles = new List<List<int>>
		{
			new List<int> { 184, 248, 312 },
			new List<int> { 185, 249, 313 },
			new List<int> { 186, 250, 314 },
			new List<int> { 187, 251, 315 },
			new List<int> { 188, 252, 316 },
			new List<int> { 189, 253, 317 },
			new List<int> { 190, 254, 318 },
			new List<int> { 191, 255, 319 },
		};
		static int[,] randomTiles;
		static GrassFloorBrush()
		{
			randomTiles = new int[256, 256];
			RNG rng = new RNG(1234567891);
			int q = 2;
			var blockCells = new List<Point>();
			for (int j = 0; j < q; ++j)
				for (int i = 0; i < q; ++i)
					blockCells.Add(new Point(i, j));
			// 4 * .25 = 1, so each 2x2 block gets one cell of variant 1 and one of variant 2; its
			// other two cells stay 0.
			int variant1Count = Calc.Round((q * q) *.25);
			int variant2Count = Calc.Round((q * q) *.25);
			var tiles = new List<int>();
			for (int i = 0; i < variant1Count; ++i) tiles.Add(1);
			for (int i = 0; i < variant2Count; ++i) tiles.Add(2);
			// 256 / 2 = 128 blocks per axis, which covers the table exactly.
			for (int M = 0; M < randomTiles.GetLength(1) / q; ++M)
			{
				for (int N = 0; N < randomTiles.GetLength(0) / q; ++N)
				{
					var freeCells = new List<Point>(blockCells);
					var variantsLeft = new List<int>(tiles);
					// Variants are popped from the end and each goes to a random free cell, so no
					// cell gets two.
					while (variantsLeft.Count > 0)
					{
						var wt = variantsLeft[variantsLeft.Count - 1];
						variantsLeft.RemoveAt(variantsLeft.Count - 1);
						var rn = rng.Next(freeCells.Count);
						var val = freeCells[rn];
						freeCells.RemoveAt(rn);
						randomTiles[N * q + val.X, M * q + val.Y] = wt;
					}
				}
			}
		}

		public override EditLayer GetDataLayer(LayerData data)
		{
			return data.FloorType;
		}

		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			EnsureMapSize(data, level, x - 1, y - 1);
			EnsureMapSize(data, level, x + 1, y + 1);
			
			level.Map.Layers[1][x, y] =
				grassTiles[theme][randomTiles[Brivizo.Calc.Wrap(x, randomTiles.GetLength(0)), Brivizo.Calc.Wrap(y, randomTiles.GetLength(1))]];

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
			
			data.FloorType[x, y] = FloorType.Grass;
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
				return true;
			}
		}
	}
}
