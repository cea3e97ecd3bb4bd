/*
 * Eight tile property kinds numbered 0 to 7, from Push to Music.
 */
namespace LD32
{
	public enum TilePropertyType
	{
		Push = 0,
		Bridge = 1,
		Linked = 2,
		Water = 3,
		Blocks = 4,
		Reset = 5,
		Sound = 6,
		Music = 7,
	}
}
