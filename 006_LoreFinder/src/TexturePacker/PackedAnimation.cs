/*
 * Turns JSON text into a dictionary of animations keyed by name, each built against the given
 * texture. The text is parsed into a dynamic tree, its "animations" array is walked by index, and
 * each entry fills a new Animation. Failures are reported as AnimationDataException.
 */
using Brivizo;
using Brivizo.Serialization;
using LoreFinder.Graphics;
using System;
using System.Collections.Generic;

namespace TexturePacker
{
    public abstract class PackedAnimation
    {
        public string Name { get; protected set; }
        public abstract void Deserialize(dynamic json);
        
        public static dynamic FromString(string json)
        {
            return Json.Parse(json, true);
        }

        public static Dictionary<string, Animation> AnimationsFromString(Texture texture, string data)
        {
            Dictionary<string, Animation> anims = new Dictionary<string, Animation>();
            // Parse errors surface as-is, because this call sits outside the try block.
            var parsed = FromString(data);

            dynamic animData;
            if (!DynamicMap.TryGetValue(parsed, "animations", out animData))
            {
                throw new AnimationDataException($"Error deserializing animations: animations section not found.");
            }

            try
            {
                // The dynamic array is read through its length and indexer; an empty array yields
                // an empty dictionary.
                for (int i = 0; i < animData.length; i++)
                {
                    dynamic json = animData[i];
                    Animation anim = new Animation(texture);
                    anim.Deserialize(json);
                    // Entries that share a name overwrite earlier ones, so the last one wins.
                    anims[anim.Name] = anim;
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and its message is
                // prefixed.
                throw new AnimationDataException($"Error deserializing animations: {ex.Message}", ex);
            }

            return anims;
        }
    }
}
