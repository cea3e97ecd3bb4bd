/*
 * Produces pseudo-random ints from four state words. Zero seeds get fixed nonzero defaults, and
 * Next shifts the words down, mixing the oldest into the newest.
 */
namespace Brivizo.DotNet
{
	/// <summary>
	/// Fast and lightweight psuedo-random number generator
	/// </summary>
	public sealed class Xorshift
	{
		public int X, Y, Z, W;

		public Xorshift(int x, int y, int z, int w)
		{
			X = x != 0 ? x : 123456789;
			Y = y != 0 ? y : 362436069;
			Z = z != 0 ? z : 521288629;
			W = w != 0 ? w : 88675123;
		}

		public int Next()
		{
			var t = (X ^ (X << 11));
			X = Y;
			Y = Z;
			Z = W;
			return (W = (W ^ (W >> 19)) ^ (t ^ (t >> 8)));
		}
	}
}
