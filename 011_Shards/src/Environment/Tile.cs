/*
 * Immutable snapshot of one tile, holding position, base and overlay terrain and height, with
 * readonly fields set only by the constructor.
 */
using System;

namespace Shards.Environment
{
	public struct Tile
	{
		public readonly int X;
		public readonly int Y;
		public readonly BaseTerrain BaseType;
		public readonly OverlaidTerrain OverlayType;
		public readonly double Height;

		public Tile(int x, int y, BaseTerrain baseType, OverlaidTerrain overlayType, double height)
		{
            X = x;
            Y = y;
			BaseType = baseType;
			OverlayType = overlayType;
			Height = height;
		}
	}
}
