/*
 * Turns an existing wall tile into its lit variant. Draw acts only where the wall-type layer is
 * not None and the tile now on map layer 3 is a key in the theme's mapping; otherwise it returns
 * before base.Draw and nothing changes. On a match it calls base.Draw, writes the mapped tile to
 * layer 3, and marks the cell as WallType.Light with the theme stored as a byte.
 */
using Brivizo;
using LD32.Entities;
using System.Collections.Generic;

namespace LD32.Editing
{
	using FloorMapping = Dictionary<int, int>;
    using FloorMappings = List<Dictionary<int, int>>;

    public class LightBrush : Brush
    {
        /// <summary>
        /// One dictionary per theme, indexed by theme, mapping a current layer-3 tile id to its
        /// replacement; several keys can share a value, as 449 and 773 both map to 833 in theme 0.
        /// </summary>
        static FloorMappings mapping = new FloorMappings
        {
            new FloorMapping
            {
                {448, 835},
                {449, 833},
                {773, 833},
                {453, 834},
                {774, 834},
                {454, 832},
                {709, 832},
                {710, 832},
                {838, 832}
            },
            new FloorMapping
            {
                {455, 842},
                {456, 840},
                {780, 840},
                {460, 841},
                {781, 841},
                {461, 839},
                {716, 839},
                {717, 839},
                {845, 839}
            },
            new FloorMapping
            {
                {462, 849},
                {463, 847},
                {787, 847},
                {467, 848},
                {788, 848},
                {468, 846},
                {723, 846},
                {724, 846},
                {852, 846}
            },
            new FloorMapping
            {
                {469, 856},
                {470, 854},
                {794, 854},
                {474, 855},
                {795, 855},
                {475, 853},
                {730, 853},
                {731, 853},
                {859, 853}
            },
            new FloorMapping
            {
                {476, 863},
                {477, 861},
                {801, 861},
                {481, 862},
                {802, 862},
                {482, 860},
                {737, 860},
                {738, 860},
                {866, 860}
            },
            new FloorMapping
            {
                {483, 870},
                {484, 868},
                {808, 868},
                {488, 869},
                {809, 869},
                {489, 867},
                {744, 867},
                {745, 867},
                {873, 867}
            },
            new FloorMapping
            {
                {490, 877},
                {491, 875},
                {815, 875},
                {495, 876},
                {816, 876},
                {496, 874},
                {751, 874},
                {752, 874},
                {880, 874}
            },
            new FloorMapping
            {
                {497, 884},
                {498, 882},
                {822, 882},
                {502, 883},
                {823, 883},
                {503, 881},
                {758, 881},
                {759, 881},
                {887, 881}
            }
        };
        public override EditLayer GetDataLayer(LayerData data)
        {
            return data.WallType;
        }

        public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
        {
            // Cells with no wall type are skipped even if layer 3 holds a tile there.
            if (data.WallType[x, y] == WallType.None) return;
            var existing = level.Map.Layers[3][x, y];
            int newTile;
            // Ids not listed for the current theme end the call. Under theme 0, an existing 449
            // becomes 833, while 455 is left as it is because it is only a key in theme 1.
            if (!mapping[theme].TryGetValue(existing, out newTile))
                return;
            // base.Draw is reached only after both checks pass, so a rejected cell never gets that
            // call.
            base.Draw(data, theme, level, scene, x, y);
            level.Map.Layers[3][x, y] = newTile;
            // Running the brush again on the same cell stops at the lookup, because the new id,
            // such as 833, is not itself a key.
            data.WallType[x, y] = WallType.Light;
            data.WallType.Theme[x, y] = (byte)theme;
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
