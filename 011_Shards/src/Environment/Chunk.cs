/*
 * One chunk of the generated world: grid position, summary height, temperature, terrain, overlay
 * and biome, plus per-tile arrays and entities. The constructor leaves the tile arrays, entities
 * and Generator unset, so they must be filled before TileColor is called. The colour helpers map
 * terrain to display colours, and in TileColor the overlay takes priority over the base.
 */
using System.Collections.Generic;
using Brivizo;
using Shards.Entities;

namespace Shards.Environment
{
	public class Chunk
	{
		/// <summary>
		/// Shared by every chunk; it starts at 8 and Program sets it from -chunksize.
		/// </summary>
		private static int size = 8;

		public static int Size { get { return size; } set { size = value; } }

        public int X { get; set; }
        public int Y { get; set; }

        public double Height { get; set; }
		public double Temperature { get; set; }
        public BaseTerrain Terrain { get; set; }
        public OverlaidTerrain Overlay { get; set; }
        public Biome Biome { get; set; }

        public BaseTerrain[,] BaseTiles { get; set; }
    	public OverlaidTerrain[,] OverlaidTiles { get; set; }
    	public double[,] Heights { get; set; }

	    public List<Entity> Entities { get; set; }

        public Resumable Generator { get; set; }

	    public Chunk(int x, int y, double height, double temperature,
			BaseTerrain terrain, Biome biome,
	        OverlaidTerrain overlay = OverlaidTerrain.None)
	    {
	        X = x;
	        Y = y;

	        Height = height;
			Temperature = temperature;
	        Terrain = terrain;
	        Biome = biome;
	        Overlay = overlay;
	    }

	    public bool FreshWater
	    {
	        // Aliases count too: Fishable and Boggy equal Lake, and RiverLake equals River.
	        get { return Biome == Biome.Lake || Biome == Biome.River; }
        }

        public static Color ColorFromTerrain(OverlaidTerrain terrain)
        {
            switch (terrain)
            {
                // None, Hills and Cliffs fall here and give Transparent, which TileColor treats as
                // no overlay.
                default:
                    return Color.Transparent;
                case OverlaidTerrain.Water:
                    return Color.Blue;
                case OverlaidTerrain.Mountain:
                    return Color.Gray.Mix(Color.Black, 0.66);
            }
        }

        public static Color ColorFromTerrain(BaseTerrain terrain)
        {
            switch (terrain)
            {
                default:
                    return Color.Transparent;
                case BaseTerrain.Grass:
                    return Color.OfficeGreen;
                case BaseTerrain.Sand:
                    return Color.SandyBrown;
                case BaseTerrain.Dirt:
                    return Color.Brown;
                case BaseTerrain.Stone:
                    return Color.Gray;
                case BaseTerrain.Snow:
                    return Color.White;
            }
        }

        public Color TileColor(int x, int y)
        {
            Color color = ColorFromTerrain(OverlaidTiles[x, y]);

            // With zero alpha the overlay shows nothing, so the base colour is used: Water over
            // Sand gives Blue, and None over Sand gives SandyBrown.
            if (color.A == 0)
            {
                color = ColorFromTerrain(BaseTiles[x, y]);
            }

            return color;
        }
	}
}
