namespace Shards.Environment
{
    /// <summary>
    /// The generator and the renderer name some overlays otherwise; each of their spellings is an
    /// alias of the value it stands for here.
    /// </summary>
    public enum OverlaidTerrain
    {
        None,
        Hills,
        Cliffs,
        Water,
        Mountain,

        // The generator's marsh is water, and its mountain slopes carry the mountain overlay.
        Marsh = Water,
        Snow = Mountain,
        Mountains = Mountain,
        // The renderer's overlay drawn over every tile by height.
        FULL = Hills
    }

    /// <summary>
    /// The renderer calls base tilesets Flat and overlay tilesets Hill. A VOID tileset draws its
    /// fringe where the neighbours are not of its kind.
    /// </summary>
    public enum TerrainType
    {
        Base,
        Overlay,
        VOID,

        Flat = Base,
        Hill = Overlay
    }
}
