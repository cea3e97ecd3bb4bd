/*
 * One animation frame: the tile id to show and the range of seconds it stays up. Equal bounds give
 * a fixed time, and zero stops the animation.
 */
namespace LD32
{
    public class TileFrame
    {
        public int ID
        {
            get;
            set;
        }

        public double MinSeconds
        {
            get;
            set;
        }

        public double MaxSeconds
        {
            get;
            set;
        }

        public TileFrame(int id, double minSeconds, double maxSeconds)
        {
            ID = id;
            MinSeconds = minSeconds;
            MaxSeconds = maxSeconds;
        }
    }
}
