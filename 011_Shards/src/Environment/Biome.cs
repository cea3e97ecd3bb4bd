namespace Shards.Environment
{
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
        River
    }
}
