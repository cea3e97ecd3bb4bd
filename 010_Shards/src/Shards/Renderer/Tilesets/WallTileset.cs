/*
 * Supplies wall tiles cut from one wall image, chosen only by the four orthogonal neighbours. The
 * json and path constructors store the image first and then run Init, which reads image, bit and
 * tile data in turn. IndexFromTiles combines the bit masks of the sides that are set, and the
 * GetTile overloads look that index up in the base tileset.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Shards.Environment;

namespace Shards.Renderer.Tilesets
{
    public class WallTileset : Blobator.Tileset.BlobTileset<SubTexture, SubTexture>
    {
        private SubTexture wallImage;
        public SubTexture WallImage { get { return wallImage; } }

        public WallTileset(SubTexture wallImage)
        {
            this.wallImage = wallImage;
        }

        /// <summary>
        /// The image passed here becomes wallImage, which LoadImage returns and LoadRegion cuts
        /// regions from.
        /// </summary>
        public WallTileset(Dictionary<string, object> json, SubTexture fringeImage)
            : this(fringeImage)
        {
            Init(json);
        }

        public WallTileset(string path, SubTexture fringeImage)
            : this(fringeImage)
        {
            Init(path);
        }

        protected void Init(string path)
        {
            Init(Blobator.Tileset.BlobTileset<Brivizo.SubTexture, Brivizo.SubTexture>.FromFile(path));
        }
        protected void Init(Dictionary<string, object> json)
        {
            if (json == null) throw new ArgumentNullException("json", GetType().Name + " json was null");
            ImageFromJson(json);
            BitsFromJson(json);
            TilesFromJson(json);
        }

        protected override SubTexture LoadImage(string path)
        {
            return wallImage;
        }

        protected override SubTexture LoadRegion(SubTexture image, int x, int y, int width, int height)
        {
            return new SubTexture(wallImage, new Rectangle() { X = x, Y = y, Width = width, Height = height });
        }

        public int IndexFromTiles(bool top, bool right, bool bottom, bool left)
        {
            // Uses slots 1, 3, 5 and 7 of Bits, the places of top, right, bottom and left in the
            // clockwise order that starts at top-left; with no side set the index stays 0.
            int i = 0;
            if (top) i |= Bits[1];
            if (right) i |= Bits[3];
            if (bottom) i |= Bits[5];
            if (left) i |= Bits[7];
            return i;
        }

        public SubTexture GetTile(bool top, bool right, bool bottom, bool left)
        {
            // The success flag is dropped, so use the out overload to tell a missing tile apart.
            SubTexture ret;
            GetTile(IndexFromTiles(top, right, bottom, left), out ret);
            return ret;
        }

        public bool GetTile(bool top, bool right, bool bottom, bool left, out SubTexture region)
        {
            return GetTile(IndexFromTiles(top, right, bottom, left), out region);
        }
    }
}
