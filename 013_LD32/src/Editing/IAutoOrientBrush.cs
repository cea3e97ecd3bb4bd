/*
 * A brush that can reorient itself from one tile coordinate to another and returns a bool.
 */
namespace LD32.Editing
{
	public interface IAutoOrientBrush
	{
		bool Reorient(int fromX, int fromY, int toX, int toY);
	}
}
