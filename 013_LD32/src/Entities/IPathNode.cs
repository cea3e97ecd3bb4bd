/*
 * Path-search node: it lists its neighbors, skipping a closed set, and keeps a parent, a path
 * length, a heuristic and an estimated length.
 */
using System.Collections.Generic;

namespace LD32.Entities
{
	public interface IPathNode
	{
		HashSet<IPathNode> GetNeighbors(HashSet<IPathNode> closed, IPathNode dest);

		IPathNode Parent { get; set; }
		int PathLength { get; set; }
		int Heuristic { get; }
		int EstimatedLength { get; set; }
		int CostToMoveTo(IPathNode node);
		void CalculateHeuristic(IPathNode goal);
	}
}
