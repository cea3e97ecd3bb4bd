/*
 * Places a shrub the same way pillars are placed: the floor under the cell is redrawn when
 * Pillar.GetFloorType asks, and a shrub tile goes to map layer 3. The other non-floor layers are
 * then cleared, Shrub is recorded and entities on the cell are erased. The tile variant comes from
 * a 256 by 256 table filled once by the static constructor, and IsWaterShrub chooses a separate
 * fourth tile.
 */
using Brivizo;
using LD32.Json;

namespace LD32.Editing
{
	public class ShrubBrush : Brush
	{
		/// <summary>
		/// One list per theme; entries 0 to 2 are the table variants and entry 3 is the water
		/// variant.
		/// </summary>
		static readonly System.Collections.Generic.List<System.Collections.Generic.List<int>> shrubTiles = new System.Collections.Generic.List<System.Collections.Generic.List<int>>
		{
			new System.Collections.Generic.List<int> { 376, 440, 504, 568 },
			new System.Collections.Generic.List<int> { 378, 441, 505, 569 },
			new System.Collections.Generic.List<int> { 379, 442, 506, 570 },
			new System.Collections.Generic.List<int> { 380, 443, 507, 571 },
			new System.Collections.Generic.List<int> { 381, 444, 508, 572 },
			new System.Collections.Generic.List<int> { 382, 445, 509, 573 },
			new System.Collections.Generic.List<int> { 383, 446, 510, 574 },
			new System.Collections.Generic.List<int> { 384, 447, 511, 575 }
		};
		static int[,] randomTiles;
		static ShrubBrush()
		{
			randomTiles = new int[256, 256];
			RNG rng = new RNG(1234567891);
			int q = 3;
			var unran = new System.Collections.Generic.List<Brivizo.Point>();
			for (int j = 0; j < q; ++j)
				for (int i = 0; i < q; ++i)
					unran.Add(new Brivizo.Point(i, j));
			// 9 * .33 = 2.97, rounded to 3, so each 3x3 block holds three cells of variant 1,
			// three of variant 2 and three left at 0.
			int infw = Brivizo.Calc.Round((q * q) *.33);
			int sclt = Brivizo.Calc.Round((q * q) *.33);
			var tiles = new System.Collections.Generic.List<int>();
			for (int i = 0; i < infw; ++i) tiles.Add(1);
			for (int i = 0; i < sclt; ++i) tiles.Add(2);
			// 256 / 3 = 85 blocks per axis cover indices 0 to 254; index 255 on either axis is
			// never written and stays 0.
			for (int M = 0; M < randomTiles.GetLength(1) / q; ++M)
			{
				for (int N = 0; N < randomTiles.GetLength(0) / q; ++N)
				{
					var unrn = new System.Collections.Generic.List<Brivizo.Point>(unran);
					var tilz = new System.Collections.Generic.List<int>(tiles);
					// Variants are popped from the end and each lands on a random free cell of the
					// block.
					while (tilz.Count > 0)
					{
						var wt = tilz[tilz.Count - 1];
						tilz.RemoveAt(tilz.Count - 1);
						var rn = rng.Next(unrn.Count);
						var val = unrn[rn];
						unrn.RemoveAt(rn);
						randomTiles[N * q + val.X, M * q + val.Y] = wt;
					}
				}
			}
		}

		public override EditLayer GetDataLayer(LayerData data)
		{
			return data.PillarType;
		}

		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			// The floor brushes clear layer 3 and the pillar data, so they run before the shrub is
			// written.
			FloorType floorType = Pillar.GetFloorType(data, PillarType.Shrub, x, y);
			if (floorType == FloorType.Grass)
				Brushes.GrassFloor.Draw(data, theme, level, scene, x, y);
			else if (floorType == FloorType.Tile)
				Brushes.TileFloor.Draw(data, theme, level, scene, x, y);
			
			level.Map.Layers[3][x, y] = IsWaterShrub(data, x, y)
				? shrubTiles[theme][3]
				: shrubTiles[theme][randomTiles[Brivizo.Calc.Wrap(x, randomTiles.GetLength(0)), Brivizo.Calc.Wrap(y, randomTiles.GetLength(1))]];
			
			for (int i = 0; i < level.Map.Layers.Count; ++i)
			{
				var layer = level.Map.Layers[i];
				if (i != 3 && i != 1 && layer.Data != null)
					layer[x, y] = -1;
			}
			foreach (EditLayer layer in data.All)
			{
				if (layer != data.PillarType && layer != data.FloorType)
					layer.ClearTile(x, y);
			}
			
			data.PillarType[x, y] = PillarType.Shrub;
			data.PillarType.Theme[x, y] = (byte)theme;
			
			Brushes.Erase.EraseEntities(scene, x, y);
		}
		
		bool IsWaterShrub(LayerData data, int x, int y)
		{
			var xd = IsWater(data, x - 1, y);
			var xi = IsWater(data, x + 1, y);
			var yd = IsWater(data, x, y - 1);
			var yi = IsWater(data, x, y + 1);
			if (((xd.HasValue && xd.Value) || (xi.HasValue && xi.Value) || (yd.HasValue && yd.Value) || (yi.HasValue && yi.Value))
			 && ((!xd.HasValue || xd.Value) || (!xi.HasValue || xi.Value) || (!yd.HasValue || yd.Value) || (!yi.HasValue || yi.Value)))
				return true;
			return false;
		}
		
		public static bool? IsWater(LayerData data, int x, int y)
		{
			return false;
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
				return true;
			}
		}
	}
}
