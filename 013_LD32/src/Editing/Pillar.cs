/*
 * Picks the floor under a pillar cell. If the cell's own floor is grass or tile, that floor is
 * kept. Otherwise the majority among the 4 orthogonal neighbours wins, and a tie falls back to
 * tile for a Pillar and to grass for any other pillar type.
 */
namespace LD32.Editing
{
	public static class Pillar
	{
		public static FloorType GetFloorType(LayerData data, PillarType pillar, int x, int y)
		{
			FloorType baseFlorType = pillar == PillarType.Pillar ? FloorType.Tile : FloorType.Grass;
			
			if (data.FloorType[x, y] == FloorType.Grass)
				return FloorType.Grass;
			
			if (data.FloorType[x, y] == FloorType.Tile)
				return FloorType.Tile;
			
			int grassCount = 0;
			int tileCount = 0;
			
			CountTiles(data, x - 1, y, ref grassCount, ref tileCount);
			CountTiles(data, x + 1, y, ref grassCount, ref tileCount);
			CountTiles(data, x, y - 1, ref grassCount, ref tileCount);
			CountTiles(data, x, y + 1, ref grassCount, ref tileCount);
			
			// Example: 2 grass neighbours and 1 tile neighbour give grass; 1 of each is a tie and
			// uses the pillar default.
			if (grassCount > tileCount)
				return FloorType.Grass;
			
			if (tileCount > grassCount)
				return FloorType.Tile;
				
			return baseFlorType;
		}

		private static void CountTiles(LayerData data, int x, int y, ref int grass, ref int tileFloor)
		{
			if (data.FloorType[x, y] == FloorType.Grass)
				grass++;
			if (data.FloorType[x, y] == FloorType.Tile)
				tileFloor++;
		}
	}
}
