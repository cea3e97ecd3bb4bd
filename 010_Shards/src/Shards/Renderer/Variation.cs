/*
 * Holds a 150 by 150 table of random bytes, filled once from the given generator, and returns the
 * byte for any coordinate. Coordinates outside the table are wrapped, so the pattern repeats every
 * 150 tiles.
 */
using System;
using Brivizo;

namespace Shards.Renderer
{
    public class Variation
    {
        byte[,] randomNum;
        RNG rng;
        int width, height;

        public Variation(RNG rng)
        {
            this.rng = rng;
            width = 150;
            height = 150;
            randomNum = new byte[width, height];

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Next(255) excludes its bound, so the values run from 0 to 254.
                    randomNum[x, y] = (byte)((Random)rng).Next(255);
                }
            }
        }

        public byte this[int x, int y]
        {
            get
            {
                if (x < 0 || x >= width) x = Calc.Wrap(x, width);
                if (y < 0 || y >= height) y = Calc.Wrap(y, height);
                return randomNum[x, y];
            }
        }
    }
}
