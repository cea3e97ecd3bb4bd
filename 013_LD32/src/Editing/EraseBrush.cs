/*
 * Erases what lies under the editor cursor, in one of two modes chosen when a stroke starts.
 * BeginDraw checks for an entity on the first tile and stores the answer in EntityMode. Each later
 * Draw removes entities at its tile, and only when the stroke did not start on an entity does it
 * also wipe every map layer and edit layer there. WallBrush also calls EraseEntities.
 */
using Brivizo;
using Brivizo.IO;
using Brivizo.Localization;
using Brivizo.Text;
using LD32.Entities;
using System.Collections.Generic;
using System.Linq;

namespace LD32.Editing
{
    public class EraseBrush : Brush
    {
        /// <summary>
        /// Set by BeginDraw and read by every Draw in the same stroke; true means the stroke
        /// removes entities only and leaves tiles alone.
        /// </summary>
        public bool EntityMode;

        public override EditLayer GetDataLayer(LayerData data)
        {
            return null;
        }

        public override void BeginDraw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
        {
            foreach (var ent in scene.Entities)
                if (ent.TileX == x && ent.TileY == y)
                {
                    EntityMode = true;
                    return;
                }
            EntityMode = false;
        }

        public void EraseEntities(LevelScene scene, int x, int y)
        {
            // Matches are collected first and removed in a second loop, so scene.Entities is not
            // changed while it is being enumerated.
            var remove = new List<Entity>();
            foreach (var ent in scene.Entities)
                if (ent.TileX == x && ent.TileY == y)
                    remove.Add(ent);
            foreach (var ent in remove)
                scene.RemoveEntity(ent);
        }

        public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
        {
            EraseEntities(scene, x, y);
            if (!EntityMode)
            {
                // Map layers with null Data are skipped; every other map layer gets -1 at this
                // tile.
                for (var i = 0; i < level.Map.Layers.Count; i++)
                {
                    var lay = level.Map.Layers[i];
                    if (lay.Data == null) continue;
                    lay[x, y] = -1;
                }
                foreach (var lay in data.All)
                {
                    lay.ClearTile(x, y);
                }
            }
        }

        public override void SwitchTheme(LayerData data, Level level, int x, int y, int theme)
        {
        }

        public override int Layer
        {
            get { return 1; }
        }

        public override bool VerticallyArranged
        {
            get { return false; }
        }
    }
}
