/*
 * A tileset tile with one or more source rectangles. Source cycles through them six times per game
 * second: three rectangles at 1.2 s give 7, and 7 mod 3 gives 1.
 */
using Brivizo;

namespace SuperBernieWorld.Maps
{
	public class Tile
	{
		public readonly int ID;
		public readonly Tileset Tileset;
		private readonly Rectangle[] source;

		public Tile(int id, Tileset ts, params Rectangle[] source)
		{
			ID = id;
			this.Tileset = ts;
			this.source = source;
		}

		public Rectangle Source
		{
			get
			{
				if (source.Length == 1)
					return source[0];
				return source[Calc.Mod((int)(Time.Game.TotalSeconds * 6), source.Length)];
			}
		}
	}
}
