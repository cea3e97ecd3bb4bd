/*
 * Produces pseudo-random ints by xor-shifting four words of state on each call; a zero seed word
 * is replaced by a fixed default.
 */
namespace Brivizo.DotNet {
	//http://en.wikipedia.org/wiki/Xorshift
	public sealed class Xorshift {
		int x, y, z, w;
		public Xorshift(int x, int y, int z, int w) {
			this.x = x != 0? x : 123456789;
			this.y = y != 0? y : 362436069;
			this.z = z != 0? z : 521288629;
			this.w = w != 0? w : 88675123;
		}
		public int Next() {
			var t = x ^ (x << 11);
			x = y; y = z; z = w;
			return w = w ^ (w >> 19) ^ t ^ (t >> 8);
		}
	}
}
