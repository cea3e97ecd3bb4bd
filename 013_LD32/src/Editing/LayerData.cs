/*
 * Groups a level's floor, wall and pillar edit layers for the brushes, which walk All to clear
 * every layer but their own. It also offers wall tests, a copy made by cloning each layer, and a
 * map-layer setter that reports whether it changed anything.
 */
using System.Collections.Generic;

namespace LD32.Editing
{
	public class LayerData : System.ICloneable
	{
		public EditLayer<FloorType> FloorType;
		public EditLayer<WallType> WallType;
		public EditLayer<PillarType> PillarType;

		public IEnumerable<EditLayer> All
		{
			get
			{
				yield return FloorType;
				yield return WallType;
				yield return PillarType;
			}
		}

		public bool IsWall(int x, int y)
		{
			return WallType[x, y] != default(WallType) || MapEditorScene.IsClear(this, x, y);
		}
		public bool IsWallFront(int x, int y)
		{
			// A wall counts as a front when the cell below it is not a wall.
			return IsWall(x, y) && !IsWall(x, y + 1);
		}

		public LayerData Clone()
		{
			return new LayerData
			{
				FloorType = FloorType.Clone(),
				WallType = WallType.Clone(),
				PillarType = PillarType.Clone()
			};
		}
		object System.ICloneable.Clone()
		{
			return Clone();
		}
	}
	
	public static class LayerJsonExtensions
	{
		public static bool SetTile(this LD32.Json.LayerJson layer, int x, int y, int tile)
		{
			if (layer[x, y] != tile)
			{
				layer[x, y] = tile;
				return true;
			}
			return false;
		}
	}
}
