using System;
using System.Diagnostics;

namespace Brivizo
{
    public static class Benchmark
    {

        #region Fields ---------------------------------
        // Note: You want to return TotalMilliseconds, otherwise, if milliseconds are count as integers, a lot of precision is lost.
        // Also, you want to return a double average, otherwise if many iterations are used, it'll return a several second bias
        private static double _Run(Action func, int iterations)
        {
            // The shared static Stopwatch means overlapping calls from several threads corrupt
            // each other's timings.
            watch.Start();
            for (int i = 0; i < iterations; i++)
            {
                func();
            }
            var time = watch.Elapsed;
            watch.Stop();
            watch.Reset();
            return time.TotalMilliseconds / iterations;
        }
        // So 'run' one 2 copies of an exact same function, you know, for an offset
        public static double Run(Action func, int iterations)
        {
            // An empty action timed the same way is subtracted to remove loop and delegate
            // overhead. A result of zero or below returns NaN instead of a negative time.
            double a = _Run(() => { }, iterations);
            var time = _Run(func, iterations) - a;
            if (time <= 0) { return double.NaN; }
            return time;
        }

        #endregion

        private static Stopwatch watch = new Stopwatch();
    }
}
