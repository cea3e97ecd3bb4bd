/*
 * Holds square tables of pseudo-random doubles that the static constructor builds once and
 * everything else only reads. Each subclass fills Noise in Fill from its own seeded generator: one
 * stores raw draws, the other smooths them by repeated neighbour averaging. Readers go through the
 * indexer, so any integer coordinate, including world positions far beyond Size, maps into the
 * table.
 */
using System;
using Brivizo;

namespace Shards.Generator
{
  public abstract class CachedNoise
  {
    public static CachedNoise OverlaidNoise { get; set; }
    public static CachedNoise TerrainNoise { get; set; }
    public static CachedNoise RandomNoise { get; set; }

    /// <summary>
    /// Fill runs right after each construction, so every table is complete before the indexer reads
    /// it.
    /// </summary>
    static CachedNoise()
    {
      RandomNoise = new CachedRandomNoise(2694823, 256);
      RandomNoise.Fill();

      TerrainNoise = new CachedBlurredNoise(35817042, 256, 0.05, 1);
      TerrainNoise.Fill();

      OverlaidNoise = new CachedBlurredNoise(70423581, 256, 0.05, 5);
      OverlaidNoise.Fill();
    }

    protected abstract void Fill();

    public int Size { get; protected set; }
    public double[,] Noise { get; protected set; }

    /// <summary>
    /// Only coordinates outside 0..Size-1 go through Calc.Wrap; in-range ones index the table
    /// directly.
    /// </summary>
    public double this[int x, int y]
    {
      get
      {
        if (x < 0 || x >= Size)
          x = Calc.Wrap(x, Size);
        if (y < 0 || y >= Size)
          y = Calc.Wrap(y, Size);
        return Noise[x, y];
      }
    }

    public CachedNoise(int size)
    {
      Size = size;
      Noise = new double[Size, Size];
    }
  }

  public class CachedBlurredNoise : CachedNoise
  {
    private Random rng;
    private int passes;
    private double strength;

    public CachedBlurredNoise(int seed, int size, double strength = 1, int passes = 4)
      : this(new RNG(seed), size, strength, passes)
    { }

    public CachedBlurredNoise(Random random, int size, double strength = 1, int passes = 4)
      : base(size)
    {
      this.rng = random;
      this.passes = passes;
      this.strength = strength;
    }

    protected override void Fill()
    {
      double[,] rndtable = new double[Size, Size];
      for (int x = 0; x < Size; ++x)
        for (int y = 0; y < Size; ++y)
          rndtable[x, y] = rng.NextDouble();

      var a = rndtable;
      var b = new double[Size, Size];
      // With passes = 0 the loop is skipped and the raw draws are stored unchanged.
      for (int j = 0; j < passes; ++j)
      {
        for (int x = 0; x < Size; ++x)
        {
          for (int y = 0; y < Size; ++y)
          {
            // This is a 3x3 average with weight 1 on the centre and strength on each of the 8
            // wrapped neighbours. With strength 0.05 the divisor is 1.4, so a centre of 0.5 with
            // all neighbours 0.2 gives (0.5 + 8 * 0.01) / 1.4 ≈ 0.414.
            b[x, y] = (a[x, y] +
              a[Calc.Wrap(x - 1, Size), Calc.Wrap(y - 1, Size)] * strength +
              a[Calc.Wrap(x, Size), Calc.Wrap(y - 1, Size)] * strength +
              a[Calc.Wrap(x + 1, Size), Calc.Wrap(y - 1, Size)] * strength +
              a[Calc.Wrap(x - 1, Size), Calc.Wrap(y, Size)] * strength +
              a[Calc.Wrap(x + 1, Size), Calc.Wrap(y, Size)] * strength +
              a[Calc.Wrap(x - 1, Size), Calc.Wrap(y + 1, Size)] * strength +
              a[Calc.Wrap(x, Size), Calc.Wrap(y + 1, Size)] * strength +
              a[Calc.Wrap(x + 1, Size), Calc.Wrap(y + 1, Size)] * strength) / (1 + strength * 8);
          }
        }

        // The next pass reads this finished result and writes into a fresh array, so no cell sees
        // a value already updated in the same pass.
        a = b;
        b = new double[Size, Size];
      }

      Noise = a;
      // Fill can run only once per instance, because the generator is dropped here.
      rng = null;
    }
  }

  public class CachedRandomNoise : CachedNoise
  {
    private Random rng;

    public CachedRandomNoise(int seed, int size)
      : this(new RNG(seed), size)
    { }

    public CachedRandomNoise(Random random, int size)
      : base(size)
    {
      this.rng = random;
    }

    protected override void Fill()
    {
      for (int x = 0; x < Size; ++x)
      {
        for (int y = 0; y < Size; ++y)
        {
          Noise[x, y] = rng.NextDouble();
        }
      }

      rng = null;
    }
  }
}
