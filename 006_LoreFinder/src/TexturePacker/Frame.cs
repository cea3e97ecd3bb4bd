/*
 * Immutable data for one animation frame: the image region, its offset, how long it is shown, and
 * a base width and height. Animator reads Duration to decide when to step frames.
 */
using System;

using Brivizo;

namespace TexturePacker
{
    public struct Frame<T>
    {
        public readonly T Region;
        public readonly FrameOffset Offset;
        public readonly TimeSpan Duration;

        public readonly int BaseWidth, BaseHeight;
        
        public Frame(T region, FrameOffset offset, TimeSpan duration,
                     int baseWidth, int baseHeight)
        {
            Region = region;
            Offset = offset;
            Duration = duration;

            BaseWidth = baseWidth;
            BaseHeight = baseHeight;
        }
    }
}
