namespace Brivizo.Gif
{
    /// <summary>
    /// A palette of RGB triplets. Every entry is opaque; transparency comes from the graphic
    /// control extension.
    /// </summary>
    internal class GifColorTable
    {
        public Color[] Entries { get; private set; }

        public GifColorTable(IBinaryReader reader, int entries)
        {
            Entries = new Color[entries];
            for(int i = 0; i < entries; i++) {
                int r = reader.ReadByte();
                int g = reader.ReadByte();
                int b = reader.ReadByte();
                Entries[i] = new Color(r, g, b, 255);
            }
        }
    }
}
