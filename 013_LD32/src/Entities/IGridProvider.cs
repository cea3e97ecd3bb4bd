/*
 * Grid queries on GridNode values: bounds, traversability, and reachability from a point.
 */
using Brivizo;

namespace LD32.Entities
{
	public interface IGridProvider
	{
		bool OutOfBounds(GridNode node);
		bool Traversable(GridNode node);
		bool Reachable(GridNode node, Point from);
	}
}
