/*
 * Packed animation whose frames are all cut from the single texture given to the constructor, with
 * a playThrough flag that can be read from the JSON data.
 */
using Brivizo;
using TexturePacker;

namespace LoreFinder.Graphics
{
    public class Animation : PackedAnimation<Texture, SubTexture>
    {
        private Texture image;

        private bool playThrough;

        public bool PlayThrough { get { return playThrough; } set { playThrough = value; } }

        public Animation(Texture image) : base()
        {
            this.image = image;
        }

        public override void Deserialize(dynamic json)
        {
            base.Deserialize((object)json);
            
            object obj;
            // A missing key leaves PlayThrough unchanged, and a value that can't be cast to bool
            // is swallowed by the empty catch.
            if (DynamicMap.TryGetValue(json, "playThrough", out obj))
            {
                try
                {
                    PlayThrough = (bool)(dynamic)obj;
                }
                catch { }
            }
        }

        /// <summary>
        /// The path is ignored, and every region is cut from the constructor's texture.
        /// </summary>
        protected override Texture LoadImage(string path)
        {
            return image;
        }

        protected override SubTexture LoadRegion(Texture image, int x, int y, int width, int height)
        {
            return new SubTexture(image, new Rectangle(x, y, width, height));
        }
    }
}
