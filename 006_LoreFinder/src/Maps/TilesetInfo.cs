/*
 * Ties a tileset to the first global ID it covers; both values are fixed at construction.
 */
using Brivizo;
using LoreFinderInterface;
using LoreFinder.Entities;
using LoreFinderGui;

namespace LoreFinder.Maps
{
    public struct TilesetInfo
    {
        public readonly int FirstGlobalID;
        public readonly Tileset Tileset;

        public TilesetInfo(int firstGID, Tileset tileset)
        {
            FirstGlobalID = firstGID;
            Tileset = tileset;
        }
    }
}
