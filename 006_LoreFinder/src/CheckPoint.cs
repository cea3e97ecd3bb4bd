/*
 * Saves and later reapplies a snapshot of game progress: corruption level, current map cell,
 * player position, player flags, and every persistent entity on each loaded map. Set captures live
 * values from Core and asks each persistent entity to save its own state. Restore puts those
 * entities back on their recorded maps, reverts their state, then rewrites the player's flags,
 * corruption and location and stops any boss. Restore expects Set to have run first, since it
 * reads the lists Set creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LoreFinder.Entities;
using LoreFinder.Maps;
using Brivizo;
using LoreFinderInterface;
using LoreFinder.Entities.NPCs;

namespace LoreFinder
{
    public class CheckPoint
    {
        /// <summary>
        /// Each entry pairs an entity with the map it was found on, so Restore can re-add it to
        /// that map.
        /// </summary>
        public List<Tuple<Map, Entity>> PersistentEntities;
        public List<PlayerFlags> Flags;
        public Vector2 PlayerPos;
        public Point MapPos;
        public int Corruption;

        public CheckPoint()
        {
        }

        public void Set()
        {
            Corruption = Core.Player.Game.Corruption;
            MapPos = Core.Player.Game.MapPos;
            PlayerPos = Core.PlayerEntity.Position;

            Flags = new List<PlayerFlags>();
            // Copied into a new list so later changes to the player's live flag set leave the
            // snapshot unchanged.
            Flags.AddRange(Core.Player.Flags);

            PersistentEntities = new List<Tuple<Map, Entity>>();
            foreach (Map map in Assets.Maps)
                if (map != null)
                    foreach (Entity e in map.Entities)
                        if (e.Persists)
                        {
                            e.SaveState();
                            PersistentEntities.Add(new Tuple<Map, Entity>(map, e));
                        }
        }

        public void Restore()
        {
            // Walks a copy of the list; the player-controlled entity keeps its current map and
            // state.
            foreach (var now in PersistentEntities.ToList())
                if (!now.Item2.IsPlayerControlled) //the player entity cannot be moved or removed
                {
                    now.Item1.AddEntity(now.Item2);
                    now.Item2.RestoreState();
                }

            // A fresh set is built so the saved list stays intact for a later restore.
            Core.Player.Flags = new HashSet<PlayerFlags>(Flags);
            // Passes persistent: false, whereas Player.SetCorruption passes true.
            Core.Player.Game.SetCorruption(Corruption, persistent: false);
            Core.Player.Game.SetMapAndPos(MapPos, PlayerPos);
            Core.Player.Game.StopBoss();
        }
    }
}
