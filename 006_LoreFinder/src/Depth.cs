/*
 * Layer depths on a 0 to 9999 scale, and Get turns a depth into 1.0 minus depth over 9999. So
 * larger depths give smaller values, e.g. PlayerEntityDepth 5500 gives about 0.45.
 */
using LoreFinder.Graphics;
using Brivizo;

namespace LoreFinder
{
    public static class Depth
    {
        public const int MaxDepth = 9999;

        public const int BackgroundMinDepth = 0;
        public const int BackgroundMaxDepth = 100;
        public const int BackgroundEntityDepth = 5000;

        public const int EnemyEntityDepth = 5250;
        public const int PlayerEntityDepth = 5500;

        public const int ForegroundEntityDepth = 5750;
        public const int ForegroundMinDepth = 8000;
        public const int ForegroundMaxDepth = 8100;

        public const int DefaultParticleDepth = 6000;

        public static double Get(int depth)
        {
            // Depth 0 gives 1.0 and MaxDepth gives 0.0; a depth above 9999 gives a negative
            // result.
            return 1.0 - (depth / ((double)MaxDepth));
        }
    }
}
