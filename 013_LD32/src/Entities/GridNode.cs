/*
 * Wraps one grid cell as a node for a path search, with equality by coordinates so newly built
 * nodes match ones already in a set. GetNeighbors expands a cell to its four side neighbours,
 * asking the IGridProvider about bounds, traversability and reachability. The search stores
 * parent, path length and estimated length on each node. Heuristic reads -1 until
 * CalculateHeuristic has run.
 */
using System;
using System.Collections.Generic;
using Brivizo;

namespace LD32.Entities
{
    public class GridNode : IEquatable<GridNode>, IPathNode
    {
        private int x, y;
        private GridNode parent;
        private int pathLength;
        private IGridProvider grid;
        private int estimatedLength;
        /// <summary>
        /// -1 marks that no heuristic has been computed yet.
        /// </summary>
        private int heuristic = -1;

        public GridNode(int x, int y, IGridProvider grid)
        {
            this.x = x;
            this.y = y;
            this.grid = grid;
        }

        public HashSet<IPathNode> GetNeighbors(HashSet<IPathNode> closed, IPathNode dest)
        {
            HashSet<IPathNode> neighbors = new HashSet<IPathNode>();

            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    // Skips the cell itself and the four diagonals, leaving only side neighbours.
                    if ((j == 0 && i == 0) || (i != 0 && j != 0))
                        continue;

                    int n_x = x + j, n_y = y + i;

                    GridNode n = CreateNode(n_x, n_y);

                    if (grid.OutOfBounds(n) || closed.Contains(n))
                        continue;

                    // The destination passes even if not traversable; other blocked cells join
                    // closed so later expansions skip them early.
                    if (!n.Equals(dest) && !grid.Traversable(n))
                    {
                        closed.Add(n);
                        continue;
                    }

                    if (!grid.Reachable(n, new Point(x, y)))
                        continue;

                    neighbors.Add(n);
                }
            }

            return neighbors;
        }

        /// <summary>
        /// Overridable so a subclass can produce neighbours of its own type.
        /// </summary>
        protected virtual GridNode CreateNode(int x, int y)
        {
            return new GridNode(x, y, grid);
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }

        #region IPathNode Implementation

        public IPathNode Parent
        {
            get { return parent; }
            // A parent that is not a GridNode is stored as null.
            set { parent = value as GridNode; }
        }

        public int PathLength
        {
            get { return pathLength; }
            set { pathLength = value; }
        }

        public int Heuristic { get { return heuristic; } }

        public int EstimatedLength
        {
            get { return estimatedLength; }
            set { estimatedLength = value; }
        }

        public virtual int StraightCost { get { return 10; } }
        public virtual int DiagonalCost { get { return 14; } }

        public int CostToMoveTo(IPathNode iNode)
        {
            GridNode n = (GridNode)iNode;
            // Sharing a row or column counts as straight; (2,3) to (3,4) shares neither, costing
            // 14.
            if (n.X == x || n.Y == y)
                return StraightCost;
            return DiagonalCost;
        }

        public void CalculateHeuristic(IPathNode iGoal)
        {
            GridNode g = (GridNode)iGoal;
            // Manhattan distance times the straight cost: from (1,1) to goal (4,5) gives
            // 10*(3+4)=70.
            heuristic = StraightCost * (Math.Abs(g.X - x) + Math.Abs(g.Y - y));
        }

        public override bool Equals(object obj)
        {
            GridNode n = obj as GridNode;
            return n != null && n.X == x && n.Y == y;
        }

        public bool Equals(GridNode n)
        {
            return n != null && n.X == x && n.Y == y;
        }

        public override int GetHashCode()
        {
            // Equal coordinates give equal hashes, which HashSet lookups of new instances rely on.
            return x ^ y;
        }

        public override string ToString()
        {
            return new Point(x, y).ToString();
        }
        #endregion
    }
}
