using System;

namespace Brivizo.Gif
{
    /// <summary>
    /// One playing copy of an <see cref="AnimatedGif"/>: it shares the frames and keeps its own
    /// time source.
    /// </summary>
    public class GifInstance
    {
        readonly AnimatedGif gif;
        readonly Func<TimeSpan> time;

        /// <param name="time">Tells how far the instance has played; null when none is given.</param>
        public GifInstance(AnimatedGif gif, Func<TimeSpan> time)
        {
            this.gif = gif;
            this.time = time;
        }
    }
}
