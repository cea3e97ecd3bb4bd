/*
 * Folds the inherited Perlin output at zero and rescales it: p = -0.25 gives (0.25 - 0.5) * 2 =
 * -0.5.
 */
using System;

namespace Shards.Generator
{
  public class BillowedNoise : PerlinNoise
  {
    public BillowedNoise(int seed = 0)
      : base(seed)
    { }

    public override double Perlin(double x, double y, double z)
    {
      return (Math.Abs(base.Perlin(x, y, z)) - 0.5) * 2;
    }
  }
}
