/*
 * A rectangle of tile IDs placed on the map at Area, with flags for blocking, foreground, coin use
 * and scroll speed, that can be copied.
 */
using System;
using Brivizo;

namespace SuperBernieWorld.Maps
{
	public class MapLayer : ICloneable
	{
		public bool Blocks;
		public double ScrollSpeed;
		public bool Foreground;
		public bool IsCoinLayer;
		public Rectangle Area;
		public TileID[,] Tiles;
		public string Name;

        public MapLayer()
        {
        }

		public MapLayer Clone()
		{
			var ml = new MapLayer
			{
				Blocks = Blocks,
				ScrollSpeed = ScrollSpeed,
				Foreground = Foreground,
				IsCoinLayer = IsCoinLayer,
				Area = Area,
				Name = Name,
			};
			// The clone gets its own array of the same size, so writing to a cell of one layer
			// never changes the other.
			ml.Tiles = new TileID[Tiles.GetLength(0), Tiles.GetLength(1)];
			for (int y = 0; y < Tiles.GetLength(1); y++)
			{
				for (int x = 0; x < Tiles.GetLength(0); x++)
				{
					ml.Tiles[x, y] = Tiles[x, y];
				}
			}
			return ml;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
	}
}
