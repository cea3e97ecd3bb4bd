using LoreFinderInterface;

namespace LoreFinder
{
    /// <summary>
    /// Applies hitstop to supply an impact to an event.
    /// </summary>
    public static class Hitstop
    {
        private static bool active;
        private static System.TimeSpan startTime;
        private static System.TimeSpan duration;

        private static Brivizo.Easing.EasingFormula ease = Brivizo.Easing.CircleEase.In;

        /// <summary>
        /// The time scalar that should be applied to simulations.
        /// </summary>
        public static float TimeScalar
        {
            get
            {
                // Returns full speed when no stop is running, the global toggle is off, or the
                // duration is zero, which also prevents dividing by zero below.
                if (!active || !Core.Hitstop || duration == System.TimeSpan.Zero)
                    return 1.0f;

                // Reading the scalar is what ends an expired stop, so active stays true until
                // someone asks for it.
                if (Time.Real - startTime > duration)
                {
                    active = false;
                    return 1.0f;
                }

                // Progress runs from 0 to 1 over the stop, so with a circular ease-in time starts
                // almost frozen and speeds back up toward normal.
                return ease.EaseF(System.TimeSpanExtensions.Divide(Time.Real - startTime, duration));
            }
        }

        /// <summary>
        /// Stop time for a duration of frames. This stacks: events that occur while 
        /// time is stopped will add to the duration if they'd overcome the ongoing 
        /// stop, or their own stop will get ignored in favor of the ongoing one if 
        /// they are shorter.
        /// </summary>
        /// <param name="frames">
        /// The amount of frames to stop time for.
        /// </param>
        public static void Stop(int frames)
        {
            if (frames <= 0)
                return;

            // Frames are counted at a fixed 60 per second, so 6 frames last 100 ms whatever the
            // actual frame rate.
            var addDuration = System.TimeSpan.FromSeconds((1.0 / 60.0) * frames);

            if (active)
            {
                // The time that would remain beyond the new stop, if any, is added so a longer
                // stop already running is never shortened. The timer then restarts from now.
                var remainingRealTime = startTime + duration - (Time.Real + addDuration);

                if (remainingRealTime <= System.TimeSpan.Zero)
                    duration = addDuration;
                else
                    duration = addDuration + remainingRealTime;

                startTime = Time.Real;
            }
            else
            {
                active = true;
                startTime = Time.Real;
                duration = addDuration;
            }
        }
    }
}
