namespace LoreFinder.Maps
{
    /// <summary>
    /// One tile's texture and the region of it to draw.
    /// </summary>
    public class Tile
    {
        /// <summary>
        /// The side of a tile in map units, which are tiles.
        /// </summary>
        public const double Size = 1;

        public readonly Brivizo.DrawBucketing.Material Material;
        public readonly Brivizo.Rectangle Source;

        public Tile(Brivizo.DrawBucketing.Material material, Brivizo.Rectangle source)
        {
            Material = material;
            Source = source;
        }
    }
}
