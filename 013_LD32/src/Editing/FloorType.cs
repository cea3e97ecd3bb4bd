/*
 * Byte-backed floor kinds: None to Water take 0 to 7, and Drain sits alone at 128, the byte's high
 * bit.
 */
using System.Diagnostics.CodeAnalysis;

namespace LD32.Editing
{
	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
	public enum FloorType : byte
	{
		None = 0,
		Carpet = 1,
		Tile = 2,
		Grass = 3,
		StairsLR = 4,
		StairsUD = 5,
		Stream = 6,
		Water = 7,
		Drain = 128,
	}
}
