/*
 * Runs the library boss fight on each update. It finds the Cultist on the map and, while the game
 * isn't paused, switches it between hidden and visible. On each reappearance the Cultist is
 * teleported to a random teleport location and casts up to three times at half-second intervals.
 * When no Cultist exists or its HP is 0, every invisible entity is revealed, every door is opened
 * and the logic is marked finished.
 */
using System;

using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Entities;
using LoreFinderInterface;

namespace LoreFinder
{
    public class LibraryBossLogic : BossLogic
    {
        private static RNG random = new RNG();

        private bool bossStarted;

        private TimeSpan lastTpTime, lastCastTime;
        private int castCount = 0;

        public LibraryBossLogic(GameScene game) : base(game) { }

        public override void Update()
        {
            Cultist boss = null;

            // If several Cultists exist, the last one in the entity list becomes the boss.
            foreach (var entity in Map.Entities)
            {
                if (entity is Cultist)
                {
                    boss = (Cultist)entity;
                }
            }

            if (boss == null || boss.HP == 0)
            {
                foreach (var entity in Map.Entities)
                {
                    if (entity.Invisible)
                        entity.Invisible = false;

                    if (entity is Door)
                    {
                        ((Door)entity).Open();
                    }
                }

                Finished = true;

                // Returns only when there is no boss, because the steps below use it.
                if (boss == null)
                    return;
            }

            if (!Game.Paused)
            {
                // The threshold is chosen from the visibility before the flip, so the boss stays
                // hidden 1 second and visible 4.5 seconds.
                if (Time.Game - lastTpTime > TimeSpan.FromSeconds(boss.Invisible ? 1.0 : 4.5))
                {
                    lastTpTime = Time.Game;
                    boss.Invisible = !boss.Invisible;

                    if (!boss.Invisible)
                    {
                        var loc = Map.TeleportLocations[random.Next(Map.TeleportLocations.Count)];
                        // Adding 0.5 puts the boss at the centre of the chosen tile. Copying the
                        // value to PreviousPosition leaves no distance between the old and new
                        // positions.
                        boss.Position = new Vector2(loc.X + 0.5, loc.Y + 0.5);
                        boss.PreviousPosition = boss.Position;

                        // Resetting the timer and count gives every appearance three fresh casts,
                        // the first one just over 0.5 seconds later.
                        lastCastTime = Time.Game;
                        castCount = 0;

                        boss.Mirrored = boss.Position.X > Core.Player.Entity.X;
                    }
                }

                if (!boss.Invisible)
                {
                    // At half-second spacing the three casts come about 0.5, 1.0 and 1.5 seconds
                    // after the boss appears, all within the 4.5-second visible window.
                    if (Time.Game - lastCastTime > TimeSpan.FromSeconds(0.5) && castCount < 3)
                    {
                        lastCastTime = Time.Game;
                        castCount++;

                        boss.Cast(Map, true);
                    }
                }
            }

            if (!bossStarted && !Game.Paused)
            {
                bossStarted = true;
            }
        }
    }
}
