/*
 * Paints a fringe tile onto map layer 5, choosing the variant from the two tiles diagonally below.
 * After base.Draw, Draw checks whether the wall-type layer holds anything at (x-1, y+1) and (x+1,
 * y+1). GetOffset turns that pair into an offset, which is added to the theme's first index.
 */
using Brivizo;
using LD32.Entities;
using System.Collections.Generic;

namespace LD32.Editing
{
    public class FringeBrush : Brush
    {
        /// <summary>
        /// First fringe tile for each theme, indexed by theme, so theme must be 0 to 7 or the list
        /// indexer throws.
        /// </summary>
        static List<int> firstIndex = new List<int>
        {
            640,
            647,
            654,
            661,
            668,
            675,
            682,
            689
        };
        public override EditLayer GetDataLayer(LayerData data)
        {
            return data.WallType;
        }

        public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
        {
            base.Draw(data, theme, level, scene, x, y);

            var offset = GetOffset(data.WallType[x - 1, y + 1] != WallType.None, data.WallType[x + 1, y + 1] != WallType.None);
            var tile = firstIndex[theme] + offset;
            level.Map.Layers[5][x, y] = tile;
        }

        /// <summary>
        /// Returns 0 for neither side, 1 for left only, 2 for right only and 3 for both; for
        /// example, theme 2 with only a left neighbour gives 654 + 1 = 655.
        /// </summary>
        public int GetOffset(bool left, bool right)
        {
            if (!left && !right) return 0;
            if (left && right) return 3;
            if (left) return 1;
            return 2;
        }

        public override int Layer
        {
            get { return 5; }
        }

        public override bool VerticallyArranged
        {
            get { return false; }
        }
    }
}
