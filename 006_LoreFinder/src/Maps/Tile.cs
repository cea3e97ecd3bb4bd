namespace LoreFinder.Maps
{
    /// <summary>
    /// One tile's texture and the region of it to draw.
    /// </summary>
    public class Tile
    {
        public readonly Brivizo.DrawBucketing.Material Material;
        public readonly Brivizo.Rectangle Source;

        public Tile(Brivizo.DrawBucketing.Material material, Brivizo.Rectangle source)
        {
            Material = material;
            Source = source;
        }
    }
}
