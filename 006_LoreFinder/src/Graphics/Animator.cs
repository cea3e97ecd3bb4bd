/*
 * Plays animations from an atlas by adding elapsed time, scaled by Speed, and stepping frames when
 * a frame's duration is used up. A new animation can start at once, or can be queued when the
 * current one is play-through; the queued one then takes over only after the current one passes
 * its last frame. Playback starts on the animation under the atlas's first key.
 */
using System;
using Brivizo;
using System.Linq;
using TexturePacker;

namespace LoreFinder.Graphics
{
    public class Animator
    {
        private AnimationAtlas atlas;

        private Animation animation;

        private int frame;

        private TimeSpan frameTime;

        private Animation queued;

        private double speed;

        public Animator(AnimationAtlas atlas)
        {
            Speed = 1.0;
            this.atlas = atlas;

            // First() throws if the atlas holds no animations.
            animation = atlas.Animations[atlas.Animations.Keys.First()];
        }

        public bool HasAnimation(string key)
        {
            return atlas.Animations.ContainsKey(key);
        }

        /// <summary>
        /// Asking for the animation already playing keeps its frame and drops any queued one. With
        /// allowPlaythrough and a play-through current animation, the new one waits for the loop to
        /// end. Otherwise it starts at frame 0.
        /// </summary>
        public void ChangeAnimation(string key, bool allowPlaythrough = false)
        {
            if (animation.Name == key)
            {
                CancelQueuedAnimation();
            }
            else if (allowPlaythrough && animation.PlayThrough)
            {
                QueueAnimation(key);
            }
            else
            {
                PlayAnimation(atlas.Animations[key]);
            }
        }

        public void QueueAnimation(string key)
        {
            queued = atlas.Animations[key];
        }

        private void CancelQueuedAnimation()
        {
            queued = null;
        }

        private void PlayAnimation(Animation anim)
        {
            animation = anim;

            frame = 0;
            frameTime = TimeSpan.Zero;

            CancelQueuedAnimation();
        }

        public void Update(TimeSpan elapsed)
        {
            frameTime += elapsed;

            if (animation.FrameCount <= 1)
                return;

            Frame<SubTexture> currentFrame = animation[frame];

            // A zero-duration frame holds the animation on that frame for every later update.
            if (currentFrame.Duration == TimeSpan.Zero)
                return;
            
            // Several frames can advance in one call. For example, with Speed 2 and frames of 100
            // ms, each step needs 50 ms, so 120 ms of elapsed time advances two frames and leaves
            // 20 ms.
            while (frameTime >= currentFrame.Duration.Divide(Speed))
            {
                frameTime -= currentFrame.Duration.Divide(Speed);
                
                if (++frame >= animation.FrameCount)
                {
                    // The queued animation starts only on the wrap past the last frame.
                    // PlayAnimation resets frameTime, so any leftover time is dropped.
                    if (queued != null)
                    {
                        PlayAnimation(queued);
                        return;
                    }

                    frame = 0;
                }

                currentFrame = animation[frame];
            }
        }

        public Frame<SubTexture> Frame { get { return animation[frame]; } }

        public double Speed { get { return speed; } set { speed = value; } }

        public Animation CurrentAnimation { get { return animation; } }

        public AnimationAtlas Atlas { get { return atlas; } set { atlas = value; } }
    }
}
