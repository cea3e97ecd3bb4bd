/*
 * Places drain tiles and tests map cells for them. Drain ids form four runs of eight, one run per
 * direction and one id per theme within a run. GetDrainTile builds an id and the IsDrain overloads
 * test ids against the runs. DrawIfValid filters the cell, then goes through the direction Draw to
 * the tile-id Draw that does the writing.
 */
using Brivizo;
using System;
using System.Collections.Generic;
using LD32.Entities;
using LD32.Json;

namespace LD32.Editing
{
	public class DrainBrush : Brush
	{
		/// <summary>
		/// Runs in order right, down, left, up, each holding themes 0 to 7.
		/// </summary>
		private static readonly List<int> tiles = new List<int>
		{
			632, 633, 634, 635, 636, 637, 638, 639,
			760, 761, 762, 763, 764, 765, 766, 767,
			888, 889, 890, 891, 892, 893, 894, 895,
			1016, 1017, 1018, 1019, 1020, 1021, 1022, 1023
		};
		
		public override EditLayer GetDataLayer(LayerData data)
		{
			return data.FloorType;
		}
		
		public static bool IsDrain(Level level, int x, int y)
		{
			var tile = level.Map.Layers[1][x, y];
			return tiles.Contains(tile);
		}
		/// <summary>
		/// A known direction tests only its own run; any other value falls back to the whole list.
		/// </summary>
		public static bool IsDrain(Level level, int x, int y, Direction dir)
		{
			var tile = level.Map.Layers[1][x, y];
			switch (dir)
			{
				case Direction.DirRight: return tile >= 632 && tile <= 639;
				case Direction.DirDown:  return tile >= 760 && tile <= 767;
				case Direction.DirLeft:  return tile >= 888 && tile <= 895;
				case Direction.DirUp:    return tile >= 1016 && tile <= 1023;
				default: return IsDrain(level, x, y);
			}
		}
		
		/// <summary>
		/// E.g. DirLeft with theme 3 gives 888 + 3 = 891; DirNone and other values use the
		/// right-facing run.
		/// </summary>
		public static int GetDrainTile(Direction dir, int theme)
		{
			switch (dir)
			{
				case Direction.DirRight: return 632 + theme;
				case Direction.DirDown:  return 760 + theme;
				case Direction.DirLeft:  return 888 + theme;
				case Direction.DirUp:    return 1016 + theme;
				default: return 632 + theme;
			}
		}
		
		/// <summary>
		/// Skips the cell if any map layer other than 1 or 5 has a tile there. It then draws only
		/// on plain Tile or Grass floor; since that test is exact equality, a cell already flagged
		/// Drain is not drawn again.
		/// </summary>
		public virtual void DrawIfValid(LayerData data, int theme, Level level, LevelScene scene, int x, int y, Direction dir)
		{
			//check for tile
			for (int i = 0; i < level.Map.Layers.Count; ++i)
			{
				LayerJson layer = level.Map.Layers[i];
				if (i == 1 || i == 5) continue; // ignore floor
				if (layer.Data != null && layer[x, y] >= 0) return;
			}
			
			//draw it!
			if (data.FloorType[x, y] == FloorType.Tile || data.FloorType[x, y] == FloorType.Grass)
				Draw(data, theme, level, scene, x, y, dir);
		}

		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			// This signature carries no direction, so callers use the Direction overload.
			throw new NotSupportedException();
		}
		
		public void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y, Direction dir)
		{
			Draw(data, theme, level, x, y, GetDrainTile(dir, theme));
		}
		
		public void Draw(LayerData data, int theme, Level level, int x, int y, int tile)
		{
			EnsureMapSize(data, level, x - 1, y - 1);
			EnsureMapSize(data, level, x + 1, y + 1);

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
			
			// OR keeps the existing floor bits, so Grass becomes Grass plus Drain rather than
			// being replaced.
			data.FloorType[x, y] |= FloorType.Drain;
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
