/*
 * Names the three power states of the player character.
 */
namespace SuperBernieWorld
{
	public enum BernieState
	{
		Small,
		Large,
		Rose,
	}
}
