/*
 * Declares two direction enums with the same members and values.
 */
namespace SuperBernieWorld
{
	public enum Direction
	{
		None,
		Left,
		Up,
		Right,
		Down,
	}

	public enum InputDirection
	{
		None,
		Left,
		Up,
		Right,
		Down
	}
}
