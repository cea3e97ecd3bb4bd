/*
 * Plain data for one map layer: collision flags, a corruption range, its area and tile grid.
 */
using Brivizo;

namespace LoreFinder.Maps
{
    public class MapLayer
    {
        public bool Foreground;
        public bool Blocks;
        public bool Platforms;
        public int CorruptionGreaterEquals, CorruptionLessEquals = int.MaxValue;
        public Rectangle Area;
        public SubTexture[,] Tiles;
    }
}
