using System;
using System.Collections.Generic;
using System.IO;
using Brivizo;
using Brivizo.Serialization;

namespace Blobator.Tileset {
    /// <summary>
    /// A blob tileset: regions of one image, each drawn for the neighbour masks listed with it.
    /// A mask has one bit per neighbour that matches, in the order top left, top, top right,
    /// right, bottom right, bottom, bottom left, left. Subclasses load the image and cut the
    /// regions.
    /// </summary>
    public abstract class BlobTileset<TImage, TRegion> {
        private static readonly string[] bitNames = { "topLeft", "top", "topRight", "right", "bottomRight", "bottom", "bottomLeft", "left" };

        private Dictionary<int, TRegion> tiles = new Dictionary<int, TRegion>();

        protected BlobTileset() {
            Bits = new List<int> { 1, 2, 4, 8, 16, 32, 64, 128 };
        }

        /// <summary>
        /// The bit of each neighbour, in mask order; 1, 2, 4 ... 128 unless the JSON gives others.
        /// </summary>
        public List<int> Bits { get; set; }

        /// <summary>
        /// The image the regions are cut from, as LoadImage gave it.
        /// </summary>
        protected TImage Image { get; set; }

        /// <summary>
        /// Reads tileset JSON: objects come back as dictionaries, arrays as lists and whole numbers
        /// as int. Unreadable text or a top level that is no object throws TilesetJsonException.
        /// </summary>
        public static Dictionary<string, dynamic> FromFile(string path) {
            object json;
            try {
                json = Json.Parse(System.IO.File.ReadAllText(path), true);
            } catch (InvalidJsonException ex) {
                throw new TilesetJsonException("Invalid tileset JSON in " + path, ex);
            }
            if (!(json is DynamicMap))
                throw new TilesetJsonException("Tileset JSON in " + path + " is not an object");
            return (Dictionary<string, object>)(DynamicMap)json;
        }

        /// <summary>
        /// "image" names the image file; LoadImage loads it.
        /// </summary>
        protected virtual void ImageFromJson(Dictionary<string, dynamic> json) {
            object image;
            if (!json.TryGetValue("image", out image) || !(image is string))
                throw new TilesetJsonException("Tileset JSON needs an \"image\" string");
            Image = LoadImage((string)image);
        }

        /// <summary>
        /// "bits", if given, is an object of the neighbour names with their bits; a name left out
        /// keeps its default bit.
        /// </summary>
        protected virtual void BitsFromJson(Dictionary<string, dynamic> json) {
            object bits;
            if (!json.TryGetValue("bits", out bits))
                return;
            if (!(bits is DynamicMap))
                throw new TilesetJsonException("Tileset \"bits\" must be an object");
            var map = (Dictionary<string, object>)(DynamicMap)bits;
            for (int i = 0; i < bitNames.Length; i++) {
                object bit;
                if (map.TryGetValue(bitNames[i], out bit))
                    Bits[i] = ToInt(bit, "bits." + bitNames[i]);
            }
        }

        /// <summary>
        /// "tiles" is an array of { "source": { "x", "y", "width", "height" }, "indices": [ ... ] };
        /// each source is cut from the image by LoadRegion and drawn for each of its masks.
        /// </summary>
        protected virtual void TilesFromJson(Dictionary<string, dynamic> json) {
            object list;
            if (!json.TryGetValue("tiles", out list) || !(list is DynamicList))
                throw new TilesetJsonException("Tileset JSON needs a \"tiles\" array");
            foreach (var item in (DynamicList)list) {
                if (!(item is DynamicMap))
                    throw new TilesetJsonException("Each tileset tile must be an object");
                var tile = (Dictionary<string, object>)(DynamicMap)item;
                object source, indices;
                if (!tile.TryGetValue("source", out source) || !(source is DynamicMap))
                    throw new TilesetJsonException("Each tileset tile needs a \"source\" object");
                if (!tile.TryGetValue("indices", out indices) || !(indices is DynamicList))
                    throw new TilesetJsonException("Each tileset tile needs an \"indices\" array");
                var rect = (Dictionary<string, object>)(DynamicMap)source;
                var region = LoadRegion(Image, ToInt(rect, "x"), ToInt(rect, "y"), ToInt(rect, "width"), ToInt(rect, "height"));
                foreach (var index in (DynamicList)indices) {
                    int i = ToInt(index, "indices");
                    if (i < 0 || i > 255)
                        throw new TilesetJsonException("Tileset index " + i + " is not in 0..255");
                    tiles[i] = region;
                }
            }
        }

        protected abstract TImage LoadImage(string path);

        protected abstract TRegion LoadRegion(TImage image, int x, int y, int width, int height);

        /// <summary>
        /// The mask of the neighbours that match.
        /// </summary>
        public int IndexFromTiles(bool topLeft, bool top, bool topRight, bool right, bool bottomRight, bool bottom, bool bottomLeft, bool left) {
            int i = 0;
            if (topLeft) i |= Bits[0];
            if (top) i |= Bits[1];
            if (topRight) i |= Bits[2];
            if (right) i |= Bits[3];
            if (bottomRight) i |= Bits[4];
            if (bottom) i |= Bits[5];
            if (bottomLeft) i |= Bits[6];
            if (left) i |= Bits[7];
            return i;
        }

        /// <summary>
        /// The region for the neighbours that match, or the default when none is listed.
        /// </summary>
        public TRegion GetTile(bool topLeft, bool top, bool topRight, bool right, bool bottomRight, bool bottom, bool bottomLeft, bool left) {
            return GetTile(IndexFromTiles(topLeft, top, topRight, right, bottomRight, bottom, bottomLeft, left));
        }

        /// <summary>
        /// The region for a mask, or the default when none is listed.
        /// </summary>
        public TRegion GetTile(int index) {
            TRegion region;
            GetTile(index, out region);
            return region;
        }

        /// <summary>
        /// False, with the default region, when no region is listed for the mask.
        /// </summary>
        public virtual bool GetTile(int index, out TRegion region) {
            return tiles.TryGetValue(index, out region);
        }

        private static int ToInt(Dictionary<string, object> map, string key) {
            object value;
            map.TryGetValue(key, out value);
            return ToInt(value, "source." + key);
        }

        private static int ToInt(object value, string name) {
            if (!(value is int))
                throw new TilesetJsonException("Tileset \"" + name + "\" must be a whole number");
            return (int)value;
        }
    }
}
