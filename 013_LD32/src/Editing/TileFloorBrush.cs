/*
 * Paints a checkered floor tile and clears everything else at that cell. Draw first calls
 * EnsureMapSize for the corners (x-1, y-1) and (x+1, y+1) before any layer is written. It then
 * puts one of the theme's two floor ids on map layer 1 and blanks every other map layer and every
 * edit layer except FloorType. Finally it records the cell as FloorType.Tile with its theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LD32.Entities;
using LD32.Json;

namespace LD32.Editing
{
    public class TileFloorBrush : Brush
    {
        /// <summary>
        /// For each theme, the pair of floor ids that alternate in a checkerboard, indexed by
        /// theme.
        /// </summary>
        static List<Tuple<int, int>> floorTiles = new List<Tuple<int, int>>
        {
            new Tuple<int, int>(56, 120),
            new Tuple<int, int>(57, 121),
            new Tuple<int, int>(58, 122),
            new Tuple<int, int>(59, 123),
            new Tuple<int, int>(60, 124),
            new Tuple<int, int>(61, 125),
            new Tuple<int, int>(62, 126),
            new Tuple<int, int>(63, 127)
        };

        public override EditLayer GetDataLayer(LayerData data)
        {
            return data.FloorType;
        }

        public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
        {
            EnsureMapSize(data, level, x - 1, y - 1);
            EnsureMapSize(data, level, x + 1, y + 1);

            var firstFloor = floorTiles[theme];
            // An even x + y picks Item1; for theme 0, cell (3, 5) gets 56 and cell (3, 4) gets
            // 121.
            var v = (x + y) % 2 == 0 ? firstFloor.Item1 : firstFloor.Item2;
            level.Map.Layers[1][x, y] = v;

            for (var i = 0; i < level.Map.Layers.Count; i++)
            {
                var lay = level.Map.Layers[i];
                // Layer 1 keeps the floor id just written; layers with null Data are skipped.
                if (i == 1 || lay.Data == null) continue;
                lay[x, y] = -1;
            }
            foreach (var lay in data.All)
            {
                // FloorType is skipped because it is written straight after this loop.
                if (lay == data.FloorType) continue;
                lay.ClearTile(x, y);
            }
            data.FloorType[x, y] = FloorType.Tile;
            data.FloorType.Theme[x, y] = (byte)theme;
        }

        public override int Layer
        {
            get { return 1; }
        }

        public override bool VerticallyArranged
        {
            get { return true; }
        }
    }
}
