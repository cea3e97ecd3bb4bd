/*
 * Facing directions, numbered in declared order: Down 0, Right 1, Up 2, Left 3.
 */
namespace Shards.Entities
{
	public enum Direction
	{
		Down,
		Right,
		Up,
		Left
	}
}
