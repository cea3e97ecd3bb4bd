/*
 * Folds the base Perlin value p into 1 - 2|p|, so p = 0 gives 1 and p = ±0.5 gives 0.
 */
using System;

namespace Shards.Generator
{
	public class RidgedNoise : PerlinNoise
	{
		public RidgedNoise( int seed = 0 ) : base( seed ) {}

		public override double Perlin( double x, double y , double z )
		{
			return ( 1.0 - Math.Abs( base.Perlin( x, y, z ) ) - 0.5 ) * 2.0;
		}
	}
}
