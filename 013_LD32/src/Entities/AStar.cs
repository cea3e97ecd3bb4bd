/*
 * Searches for a route between two IPathNode objects with A*. Run keeps expanding the open node
 * with the lowest EstimatedLength, and it rewrites a neighbor's Parent and scores whenever it
 * finds a cheaper route. The scores live on the nodes themselves, and Run never resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LD32.Entities {
	public class AStar {
		public AStar(IPathNode from, IPathNode to) {
			start = from;
			goal = to;
		}

		/// <summary>
		/// A maxPasses of 0 means no limit. An empty stack means the limit was hit, no route was
		/// found, or start is the goal. Otherwise, popping yields the steps from just after start
		/// up to the goal.
		/// </summary>
		public Stack<IPathNode> Run(int maxPasses = 0) {
			Stack<IPathNode> stack = new Stack<IPathNode>();

			HashSet<IPathNode>
				openSet = new HashSet<IPathNode>(),
				closedSet = new HashSet<IPathNode>();

			openSet.Add(start);

			IPathNode current = null;
			int pass = 0;

			while(openSet.Count > 0 && (maxPasses == 0 || pass < maxPasses)) {
				current = null;
				foreach(IPathNode node in openSet) {
					if(current == null || node.EstimatedLength < current.EstimatedLength)
						current = node;
				}

				if(current.Equals(goal))
					break;

				openSet.Remove(current);
				closedSet.Add(current);

				foreach(IPathNode neighbor in current.GetNeighbors(closedSet, goal)) {
					int cost = current.CostToMoveTo(neighbor);

					// A node new to the open set always gets scored; a known one is rewritten only
					// for a shorter route. For example, PathLength 3 plus cost 2 replaces a stored
					// 7 with 5.
					if(openSet.Add(neighbor) || current.PathLength + cost < neighbor.PathLength) {
						neighbor.Parent = current;
						neighbor.PathLength = current.PathLength + cost;
						neighbor.CalculateHeuristic(goal);
						neighbor.EstimatedLength = neighbor.PathLength + neighbor.Heuristic;
					}
				}

				++pass;
			}

			if(maxPasses > 0 && pass >= maxPasses)
				return stack;

			if(openSet.Count > 0)
				while(current != start) {
					stack.Push(current);
					current = current.Parent;
				}

			return stack;
		}

		public IPathNode From {
			get { return start; }
		}

		public IPathNode To {
			get { return goal; }
		}

		private IPathNode start;
		private IPathNode goal;
	}
}
