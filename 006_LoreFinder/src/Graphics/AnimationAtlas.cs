/*
 * Loads an animation atlas in two asynchronous steps: first a JSON description file, then a PNG
 * texture whose load event parses that JSON into named animations. Nothing marks the atlas loaded
 * until FinalizeContent runs after both exist. That call sets the flag and raises OnLoad, so it
 * must run again after the texture finishes, or Loaded stays false.
 */
using System.Collections.Generic;
using TexturePacker;

namespace LoreFinder.Graphics
{
    public class AnimationAtlas : Brivizo.IAsset
    {
        bool loaded = false;

        Brivizo.Texture texture;
        Dictionary<string, Animation> animations;

        public AnimationAtlas()
        {
        }

        public void FinalizeContent()
        {
            // Once the flag is set, later calls do nothing, so OnLoad is raised at most once.
            if (!loaded)
            {
                if (texture != null && texture.Loaded)
                {
                    if (animations != null)
                    {
                        loaded = true;

                        if (OnLoad != null)
                            OnLoad(this);
                    }
                }
            }
        }

        public void Load(Brivizo.ContentManager content, string file, string name, params object[] args)
        {
            Name = name;

            Brivizo.File.Load<Brivizo.Text.TextFile>(file + ".json", (f) => {
                var json = ((Brivizo.FileResult<Brivizo.Text.TextFile>)f).Value.Contents;

                // Strips the content root plus one separator character; for file "Content/hero"
                // with root "Content" this yields "hero.png".
                texture = content.LoadTexture(file.Substring(content.ContentRoot.Length + 1) + ".png", true, true, true);
                texture.OnLoad += (a) =>
                {
                    animations = PackedAnimation.AnimationsFromString(texture, json);
                };
            });
        }

        public event Brivizo.AssetLoadedHandler OnLoad;

        public string Name { get; set; }
        public bool Loaded
        {
            get
            {
                return loaded;
            }
        }

        public bool Ready
        {
            get
            {
                return Loaded;
            }
        }

        public Dictionary<string, Animation> Animations
        {
            get
            {
                return animations;
            }
        }
    }
}
