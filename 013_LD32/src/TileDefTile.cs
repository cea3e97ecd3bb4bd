/*
 * Holds one tile id's definition: behaviour flags filled from tile properties, and optional
 * animation frames that cycle over time. Reset must run before Update, because it sets the
 * starting frame and its hold time. Each Update compares the game time with the last switch. Once
 * the hold has passed, it advances the frame and draws a new hold time from that frame's range.
 * Frame never returns null: with no frames, it falls back to a frame that has the tile's own id
 * and zero times.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using LD32.Entities;

namespace LD32
{
    public class TileDefTile
    {
        /// <summary>
        /// Each tile has its own generator, so each tile draws its hold times separately.
        /// </summary>
        RNG rng;
        int curFrame;
        TimeSpan elapsed, duration, lastFrame;
        TileFrame defaultFrame;

        public int ID
        {
            get;
            private set;
        }

        public List<TileFrame> Frames
        {
            get;
            private set;
        }

        public Direction PushDirection
        {
            get;
            set;
        }

        public Type PushWhich
        {
            get;
            set;
        }

        public bool Blocks
        {
            get;
            set;
        }

        public Type BlockWhich
        {
            get;
            set;
        }

        public bool Bridge
        {
            get;
            set;
        }

        public int LinkedTile
        {
            get;
            set;
        }

        public bool Water
        {
            get;
            set;
        }

        public Color WaterColor
        {
            get;
            set;
        }

        public bool Resets
        {
            get;
            set;
        }

        public string ResetSound
        {
            get;
            set;
        }

        public string PlaySound
        {
            get;
            set;
        }

        public string PlayMusic
        {
            get;
            set;
        }

        public TileDefTile(int id)
        {
            ID = id;
            Frames = new List<TileFrame>();
            rng = new RNG();
            defaultFrame = new TileFrame(id, 0, 0);
            PushDirection = Direction.DirNone;
            // -1 means no linked tile until a Linked property sets one.
            LinkedTile = -1;
        }

        public void Reset()
        {
            if(Frames.Count > 0)
                curFrame = Frames.Count - 1;
            this.elapsed = TimeSpan.Zero;
            this.lastFrame = TimeSpan.Zero;
            if(Frames.Count > 0)
                SetDuration();
            else
                this.duration = TimeSpan.Zero;
        }

        public void Update(TimeSpan time)
        {
            // A zero duration stops the animation, so this never fires with no frames or with a
            // frame whose min and max are both 0. lastFrame takes the current time, not lastFrame
            // plus duration, so lateness is not carried over. With a 0.5 s hold, an update at 0.53
            // s switches, and the next switch comes no earlier than 1.03 s.
            if(Frames.Count > 0 && this.duration > TimeSpan.Zero && time >= (this.lastFrame + this.duration))
            {
                this.lastFrame = time;
                AdvanceFrame();
                SetDuration();
            }
        }

        public void SetDuration()
        {
            if(Frames.Count > 0)
            {
                // Equal bounds give a fixed hold. Otherwise the random draw is scaled into the
                // range: min 1, max 3 and a draw of 0.25 give 1.5 seconds.
                this.duration = Frame.MaxSeconds == Frame.MinSeconds ?
                    TimeSpan.FromSeconds(Frame.MaxSeconds) :
                        TimeSpan.FromSeconds(rng.NextDouble() * (Frame.MaxSeconds - Frame.MinSeconds) + Frame.MinSeconds);
            }
        }

        public void AdvanceFrame()
        {
            curFrame = (curFrame + 1).Wrap(0, Frames.Count);
        }

        public void AddProperty(TileProperty property)
        {
            // Water, Blocks and Reset set their flag to true whatever the value holds. A later
            // property of the same type overwrites the earlier one.
            switch(property.Type)
            {
                case TilePropertyType.Push:
                    PushDirection = property.PushDirection;
                    PushWhich = property.PushWhich;
                    break;
                case TilePropertyType.Bridge:
                    Bridge = property.Bridge;
                    break;
                case TilePropertyType.Linked:
                    LinkedTile = property.Linked;
                    break;
                case TilePropertyType.Water:
                    Water = true;
                    WaterColor = property.WaterColor;
                    break;
                case TilePropertyType.Blocks:
                    Blocks = true;
                    BlockWhich = property.BlockWhich;
                    break;
                case TilePropertyType.Reset:
                    Resets = true;
                    ResetSound = property.ResetSound;
                    break;
                case TilePropertyType.Sound:
                    // Empty asset names are ignored, which leaves any earlier sound in place.
                    if(!property.SoundAsset.IsNullOrEmpty(true))
                        PlaySound = property.SoundAsset;
                    break;
                case TilePropertyType.Music:
                    if(!property.MusicAsset.IsNullOrEmpty(true))
                        PlayMusic = property.MusicAsset;
                    break;
            }
        }

        public TileFrame Frame
        {
            get
            {
                return Frames.Count > 0 ? Frames[curFrame] : defaultFrame;
            }
        }
    }
}
