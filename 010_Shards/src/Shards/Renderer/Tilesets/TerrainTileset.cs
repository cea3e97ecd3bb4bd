/*
 * Supplies terrain tiles for blob autotiling: edge and corner pieces are regions cut from one
 * fringe image, and fully surrounded tiles come from an array of whole tiles chosen by a variation
 * number. GetTile with eight neighbour flags turns them into a blob index and sends index 255 to
 * the whole tiles. The overridden index lookup inverts the index for VOID terrain and returns
 * nothing when there is no fringe image.
 */
using System;
using System.Collections.Generic;
using Shards.Environment;

namespace Shards.Renderer.Tilesets
{
    public class TerrainTileset : Blobator.Tileset.BlobTileset<Brivizo.SubTexture, Brivizo.SubTexture>
    {
        public TerrainType Type { get; set; }
        private Brivizo.SubTexture fringeImage;
        public Brivizo.SubTexture FringeImage { get { return fringeImage; } }
        private Brivizo.SubTexture[] fullTiles;

        public TerrainTileset(Brivizo.SubTexture fringeImage, params Brivizo.SubTexture[] fullTiles)
            : base()
        {
            this.fringeImage = fringeImage;
            this.fullTiles = fullTiles;
        }

        public TerrainTileset(Dictionary<string, object> json, Brivizo.SubTexture fringeImage, params Brivizo.SubTexture[] fullTiles)
            : this(fringeImage, fullTiles)
        {
            Init(json);
        }

        public TerrainTileset(string path, Brivizo.SubTexture fringeImage, params Brivizo.SubTexture[] fullTiles)
            : this(fringeImage, fullTiles)
        {
            Init(path);
        }

        /// <summary>
        /// With no fringe image, the index lookup below fails for every index, so only GetFullTile
        /// can yield tiles.
        /// </summary>
        public TerrainTileset(params Brivizo.SubTexture[] fullTiles)
            : this(null, fullTiles) 
        {
        }
        protected void Init(string path)
        {
            Init(Blobator.Tileset.BlobTileset<Brivizo.SubTexture, Brivizo.SubTexture>.FromFile(path));
        }
        /// <summary>
        /// Runs after the chained constructor has stored fringeImage and fullTiles, so LoadImage
        /// and LoadRegion below can already hand out the fringe image and regions of it.
        /// </summary>
        protected void Init(Dictionary<string, object> json)
        {
            if (json == null) throw new ArgumentNullException("json", GetType().Name + " json was null");
            ImageFromJson(json);
            BitsFromJson(json);
            TilesFromJson(json);
        }

        /// <summary>
        /// The path is ignored: the image is always the fringe image given to the constructor.
        /// </summary>
        protected override Brivizo.SubTexture LoadImage(string path)
        {
            return fringeImage;
        }

        protected override Brivizo.SubTexture LoadRegion(Brivizo.SubTexture image, int x, int y, int width, int height)
        {
            return new Brivizo.SubTexture(fringeImage, new Brivizo.Rectangle() { X = x, Y = y, Width = width, Height = height });
        }

        public virtual Brivizo.SubTexture GetFullTile(int variation)
        {
            // Returns null instead of indexing an empty or missing array.
            if (fullTiles == null || fullTiles.Length <= 0) return null;
            return fullTiles[Brivizo.Calc.Wrap(variation, fullTiles.Length)];
        }

        public Brivizo.SubTexture GetTile(int variation, bool topLeft, bool top, bool topRight, bool right, bool bottomRight, bool bottom, bool bottomLeft, bool left)
        {
            int i = IndexFromTiles(topLeft, top, topRight, right, bottomRight, bottom, bottomLeft, left);
            // This test comes before the VOID inversion in the override, so index 255 always
            // reaches a whole tile here.
            if (i == 255) return GetFullTile(variation);
            return GetTile(i);
        }
        public override bool GetTile(int index, out Brivizo.SubTexture region)
        {
            // VOID terrain flips all eight bits: index 0 becomes 255 and yields no region, and
            // index 15 becomes 240.
            if (Type == TerrainType.VOID) index = (byte)~index;
            if (index == 255 || fringeImage == null)
            {
                region = null;
                return false;
            }
            return base.GetTile(index, out region);
        }
    }
}
