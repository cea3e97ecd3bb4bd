using System;
using Brivizo;

namespace Shards.Generator
{
	/// <summary>
	/// Seeded gradient noise in three dimensions, in [-1, 1], 0 on every lattice point. With
	/// RepeatX or RepeatY above 0 the noise repeats every that many lattice units on that axis, so
	/// a map that samples one period wraps without a seam. Subclasses reshape Perlin, and
	/// Turbulence sums its octaves through it.
	/// </summary>
	public class PerlinNoise
	{
		private readonly int[] permutation = new int[512];

		/// <summary>
		/// The frequency of the octave Turbulence is sampling; the repeat periods scale with it.
		/// </summary>
		private double octaveFrequency = 1.0;

		public PerlinNoise(int seed)
		{
			var rng = new RNG(seed);

			for (int i = 0; i < 256; i++)
			{
				permutation[i] = i;
			}

			for (int i = 255; i > 0; i--)
			{
				int j = rng.Next(i + 1);
				int swap = permutation[i];
				permutation[i] = permutation[j];
				permutation[j] = swap;
			}

			for (int i = 0; i < 256; i++)
			{
				permutation[256 + i] = permutation[i];
			}
		}

		/// <summary>
		/// The period on x in lattice units; 0 does not repeat.
		/// </summary>
		public int RepeatX { get; set; }

		/// <summary>
		/// The period on y in lattice units; 0 does not repeat.
		/// </summary>
		public int RepeatY { get; set; }

		public virtual double Perlin(double x, double y, double z)
		{
			int periodX = Period(RepeatX);
			int periodY = Period(RepeatY);

			if (periodX > 0)
			{
				x = Calc.Wrap(x, periodX);
			}
			if (periodY > 0)
			{
				y = Calc.Wrap(y, periodY);
			}

			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y), z0 = (int)Math.Floor(z);
			double xf = x - x0, yf = y - y0, zf = z - z0;

			// The far corners wrap back to the first lattice column or row of the period.
			int x1 = periodX > 0 ? (x0 + 1) % periodX : x0 + 1;
			int y1 = periodY > 0 ? (y0 + 1) % periodY : y0 + 1;
			int z1 = z0 + 1;

			double u = Fade(xf), v = Fade(yf), w = Fade(zf);

			double front = Calc.Lerp(
				Calc.Lerp(Gradient(Hash(x0, y0, z0), xf, yf, zf), Gradient(Hash(x1, y0, z0), xf - 1, yf, zf), u),
				Calc.Lerp(Gradient(Hash(x0, y1, z0), xf, yf - 1, zf), Gradient(Hash(x1, y1, z0), xf - 1, yf - 1, zf), u), v);
			double back = Calc.Lerp(
				Calc.Lerp(Gradient(Hash(x0, y0, z1), xf, yf, zf - 1), Gradient(Hash(x1, y0, z1), xf - 1, yf, zf - 1), u),
				Calc.Lerp(Gradient(Hash(x0, y1, z1), xf, yf - 1, zf - 1), Gradient(Hash(x1, y1, z1), xf - 1, yf - 1, zf - 1), u), v);

			return Calc.Clamp(Calc.Lerp(front, back, w), -1.0, 1.0);
		}

		/// <summary>
		/// Sums octaves of Perlin: each octave multiplies the frequency by lacunarity and the
		/// amplitude by persistence. The sum is divided by the total amplitude, so it stays in
		/// [-1, 1].
		/// </summary>
		public double Turbulence(double x, double y, double z, int octaves, float lacunarity, double persistence)
		{
			double sum = 0.0, total = 0.0, amplitude = 1.0, frequency = 1.0;

			try
			{
				for (int i = 0; i < octaves; i++)
				{
					octaveFrequency = frequency;
					sum += Perlin(x * frequency, y * frequency, z * frequency) * amplitude;
					total += amplitude;
					amplitude *= persistence;
					frequency *= lacunarity;
				}
			}
			finally
			{
				octaveFrequency = 1.0;
			}

			return total > 0.0 ? sum / total : 0.0;
		}

		private int Period(int repeat)
		{
			return repeat > 0 ? Math.Max(1, (int)Math.Round(repeat * octaveFrequency)) : 0;
		}

		private int Hash(int x, int y, int z)
		{
			return permutation[permutation[permutation[x & 255] + (y & 255)] + (z & 255)];
		}

		/// <summary>
		/// The dot product of the offset with one of twelve edge directions picked by the hash.
		/// </summary>
		private static double Gradient(int hash, double x, double y, double z)
		{
			int h = hash & 15;
			double u = h < 8 ? x : y;
			double v = h < 4 ? y : h == 12 || h == 14 ? x : z;
			return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
		}

		private static double Fade(double t)
		{
			return t * t * t * (t * (t * 6 - 15) + 10);
		}
	}
}
