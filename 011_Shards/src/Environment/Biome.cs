namespace Shards.Environment
{
    /// <summary>
    /// The generator names some biomes otherwise; each of its spellings is an alias of the value
    /// it stands for here.
    /// </summary>
    public enum Biome
    {
        Ocean,
        Barren,
        Lake,
        Desert,
        Plains,
        Forest,
        Rocky,
        Mountains,
        Snow,
        River,

        // Fresh water below sea level that the ocean does not reach is a lake; the rivers are
        // rivers.
        Fishable = Lake,
        RiverLake = River,
        Mountain = Mountains,
        Tundra = Snow,

        // The climates of the chunk generator's tree chances, by the biome of each.
        None = Ocean,
        Hot = Barren,
        Boggy = Lake,
        Arid = Desert,
        Warm = Plains,
        Temperate = Forest,
        Cold = Snow
    }
}
