using System;
using Brivizo.DotNet;

namespace Brivizo
{
	/// <summary>
	/// Random numbers from an xorshift generator; the same seed gives the same sequence.
	/// </summary>
	public class RNG : Random
	{
		readonly Xorshift generator;

		/// <summary>
		/// Seeded from the clock.
		/// </summary>
		public RNG() : this(Environment.TickCount ^ (int)DateTime.Now.Ticks)
		{
		}

		public RNG(int seed)
		{
			generator = new Xorshift(seed, 0, 0, 0);
		}

		/// <summary>
		/// A number in [0, 1).
		/// </summary>
		protected override double Sample()
		{
			return (generator.Next() & 0x7FFFFFFF) / 2147483648.0;
		}

		public override int Next()
		{
			return (int)(Sample() * int.MaxValue);
		}

		public override int Next(int maxValue)
		{
			if (maxValue < 0)
				throw new ArgumentOutOfRangeException("maxValue");
			return (int)(Sample() * maxValue);
		}

		public override int Next(int minValue, int maxValue)
		{
			if (minValue > maxValue)
				throw new ArgumentOutOfRangeException("minValue");
			return minValue + (int)(Sample() * ((long)maxValue - minValue));
		}

		public override double NextDouble()
		{
			return Sample();
		}

		public override void NextBytes(byte[] buffer)
		{
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = (byte)generator.Next();
		}
	}
}
