/*
 * Four directions numbered 0 to 3, plus DirNone at -1.
 */
namespace LD32
{
	public enum Direction
	{
		DirNone = -1,
		DirDown = 0,
		DirUp = 1,
		DirLeft = 2,
		DirRight = 3,
	}
}
