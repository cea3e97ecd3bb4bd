namespace Shards.Environment
{
    public enum OverlaidTerrain
    {
        None,
        Hills,
        Cliffs,
        Water,
        Mountain
    }

    public enum TerrainType
    {
        Base,
        Overlay
    }
}
