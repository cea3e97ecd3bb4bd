/*
 * Integer indices for the seven map layers, from Water at 0 to Theme at 6.
 */
namespace LD32.Editing
{
	public static class Layers
	{
		public const int Water = 0;
		public const int Floor = 1;
		public const int Bridge = 2;
		public const int Walls = 3;
		public const int Objects = 4;
		public const int Fringe = 5;
		public const int Theme = 6;
	}
}
