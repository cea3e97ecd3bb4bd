/*
 * Immutable integer X and Y pair, used as a frame's Offset.
 */
using Brivizo;

namespace TexturePacker
{
    public struct FrameOffset
    {
        public readonly int X, Y;

        public FrameOffset(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
