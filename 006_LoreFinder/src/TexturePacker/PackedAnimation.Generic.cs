/*
 * Builds an animation from TexturePacker JSON, given either as a JsonValue or as a dynamic object.
 * Deserialize runs ImageFromJson and then FramesFromJson. ImageFromJson loads the image through
 * the subclass's LoadImage and sets Name. FramesFromJson then cuts each frame's region out of that
 * image through LoadRegion. Frames are read back with wraparound indexing, and the total duration
 * is summed on first read and then kept.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Brivizo.Serialization;

namespace TexturePacker
{
    /// <summary>
    /// An animation of a TexturePacker atlas: its name, its image and its frames, read from the
    /// animation's JSON, as dynamic objects or as a JsonValue.
    /// </summary>
    public abstract class PackedAnimation<TImage, TRegion>
    {
        private List<Frame<TRegion>> frames;
        private TImage image;
        /// <summary>
        /// Negative ticks mark the total as not yet computed, and Duration treats any negative
        /// value as unset.
        /// </summary>
        private TimeSpan duration = TimeSpan.FromTicks(-1);

        public PackedAnimation()
        {
            frames = new List<Frame<TRegion>>();
        }

        public string Name { get; protected set; }

        /// <summary>
        /// Reads a JsonValue as its dynamic form.
        /// </summary>
        public virtual void Deserialize(JsonValue json)
        {
            // A null JsonValue is passed on as null so the dynamic overload throws
            // ArgumentNullException.
            Deserialize(json == null ? null : Json.ToDynamic(json));
        }

        public virtual void Deserialize(dynamic json)
        {
            if(json == null)
                throw new ArgumentNullException("json", GetType().Name + " json was null");
            // The image must be loaded first because FramesFromJson passes the image field to
            // LoadRegion for every frame.
            ImageFromJson(json);
            FramesFromJson(json);
        }

        protected virtual void ImageFromJson(dynamic json)
        {
            dynamic value;
            if (!Brivizo.DynamicMap.TryGetValue(json, "image", out value))
                throw new AnimationDataException($"Error deserializing {GetType().Name} frames: image path not found.");
            var path = value as string;
            if (path == null)
                throw new AnimationDataException($"Error deserializing {GetType().Name} frames: image path was not a string value.");
            image = LoadImage(path);
            if (!Brivizo.DynamicMap.TryGetValue(json, "name", out value))
                throw new AnimationDataException($"Error deserializing {GetType().Name} frames: name not found.");
            var name = value as string;
            if (name == null)
                throw new AnimationDataException($"Error deserializing {GetType().Name} frames: name was not a string value.");
            Name = name;
        }
        protected virtual void FramesFromJson(dynamic json)
        {
            dynamic value;
            if (!Brivizo.DynamicMap.TryGetValue(json, "frames", out value))
                throw new AnimationDataException($"Error deserializing {GetType().Name} frames: frames section not found.");
            try
            {
                // A missing key, a failed cast or a frames value without length or indexing is
                // rethrown below as AnimationDataException, with the original as the inner
                // exception. Frames added before the failure remain in the list.
                for (var i = 0; i < value.length; i++)
                {
                    dynamic packedFrame = value[i];
                    var rect = packedFrame["rectangle"];
                    var region = LoadRegion(image, (int)rect["x"], (int)rect["y"], (int)rect["width"], (int)rect["height"]);
                    dynamic offset = packedFrame["offset"];
                    var frameOffset = new FrameOffset((int)offset["x"], (int)offset["y"]);
                    // Durations are in seconds, so 0.1 becomes a 100 ms TimeSpan.
                    var seconds = (double)packedFrame["duration"];
                    var duration = TimeSpan.FromSeconds(seconds);
                    frames.Add(new Frame<TRegion>(region, frameOffset, duration, (int)packedFrame["baseWidth"], (int)packedFrame["baseHeight"]));
                }
            }
            catch (Exception e)
            {
                throw new AnimationDataException($"Error deserializing {GetType().Name} frame info: {e.Message}", e);
            }
        }
        protected abstract TImage LoadImage(string path);
        protected abstract TRegion LoadRegion(TImage image, int x, int y, int width, int height);
        public TImage Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// Maps any integer into 0..max-1, so -1 with max 4 gives -1 % 4 = -1, then (-1 + 4) % 4 =
        /// 3. A max of zero returns 0 instead of dividing by zero.
        /// </summary>
        private static int Wrap(int value, int max)
        {
            if (max == 0) return 0;
            var result = value % max;
            return result < 0 ? (result + max) % max : result;
        }
        public Frame<TRegion> this[int index]
        {
            // Indices wrap around both ends, so with 4 frames index 5 reads frame 1 and index -1
            // reads frame 3.
            get { return frames[Wrap(index, frames.Count)]; }
        }
        public int FrameCount
        {
            get { return frames.Count; }
        }
        public TimeSpan Duration
        {
            get
            {
                // On the first read the frame durations are summed, so three 0.1 s frames give 0.3
                // s. Later reads return that stored sum.
                if(duration >= TimeSpan.Zero)
                {
                    return duration;
                }
                duration = TimeSpan.Zero;
                for (var i = 0; i < frames.Count; i++)
                {
                    duration += frames[i].Duration;
                }
                return duration;
            }
        }
    }
}
