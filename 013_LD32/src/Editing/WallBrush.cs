/*
 * Places a wall and chooses its blob tile from the neighbouring walls. Draw runs base.Draw, then
 * marks the cell as WallType.Wall with the theme. It asks Blobs.Walls.GetOffset for an offset from
 * the eight neighbours, writes the resulting tile to map layer 3, and removes any entities on the
 * cell through the erase brush.
 */
using Brivizo;
using LD32.Entities;
using System.Collections.Generic;

namespace LD32.Editing
{
    public class WallBrush : Brush
    {
        static List<int> firstBlobIndex = new List<int>
        {
            448,
            455,
            462,
            469,
            476,
            483,
            490,
            497
        };
        public override EditLayer GetDataLayer(LayerData data)
        {
            return data.WallType;
        }

        public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
        {
            base.Draw(data, theme, level, scene, x, y);
            data.WallType[x, y] = WallType.Wall;
            data.WallType.Theme[x, y] = (byte)theme;
            // Neighbours are passed starting at (x-1, y-1) and going round through the cells
            // above, to the right, below and to the left.
            var offset = Blobs.Walls.GetOffset(
                data.IsWall(x - 1, y - 1),
                data.IsWall(x, y - 1),
                data.IsWall(x + 1, y - 1),
                data.IsWall(x + 1, y),
                data.IsWall(x + 1, y + 1),
                data.IsWall(x, y + 1),
                data.IsWall(x - 1, y + 1),
                data.IsWall(x - 1, y));
            // Each Y step of the offset adds 64 to the theme's first index; for example, theme 1
            // with offset (2, 1) gives 455 + 2 + 64 = 521.
            var blobIndex = firstBlobIndex[theme] + offset.X + offset.Y * 64;
            level.Map.Layers[3][x, y] = blobIndex;

            Brushes.Erase.EraseEntities(scene, x, y);
        }

        public override int Layer
        {
            get { return 3; }
        }

        public override bool VerticallyArranged
        {
            get { return false; }
        }
    }
}
