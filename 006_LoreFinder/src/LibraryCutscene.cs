/*
 * Scripted lead-in to the boss fight, moved forward by one stage check per update. The player
 * walks right until past x 22.5, the boss doors close, there is a 1.5-second pause, every Cultist
 * turns hostile with fireballs disabled, there is a 1-second pause, and then the cutscene
 * finishes. pauseTime serves both pauses and is reset before each one.
 */
using System;

using Brivizo;
using Brivizo.Input;
using LoreFinderInterface;
using LoreFinder.Entities;

namespace LoreFinder
{
    public class LibraryCutscene : Cutscene
    {
        private int stage = 0;
        private TimeSpan pauseTime;

        public LibraryCutscene(GameScene game) : base(game) { }

        public override void Update()
        {
            var player = Core.PlayerEntity;

            if (stage == 0)
            {
                // The move order is given again on every stage-0 update until the position check
                // passes.
                player.Move(MapDirection.Right);

                // Advances once X is past 22.5 while moving right.
                if (player.Position.X > 22.5)
                {
                    stage++;
                    player.Move(MapDirection.None);
                    
                    // Only doors flagged BossDoor are closed; other doors keep their state.
                    foreach (var entity in Map.Entities)
                    {
                        if (entity is Door && ((Door)entity).BossDoor)
                        {
                            (entity as Door).Close();
                        }
                    }
                }

                // Cleared on every stage-0 update, so the first pause counts from zero.
                pauseTime = TimeSpan.Zero;
            }

            else if (stage == 1)
            {
                // Game time adds up across updates. For example, at about 16.7 ms per update,
                // stage 1 ends after roughly 90 updates.
                pauseTime += Time.GameElapsed;

                if (pauseTime > TimeSpan.FromSeconds(1.5))
                {
                    stage++;
                }
            }

            else if (stage == 2)
            {
                // Stage 2 runs in a single update, so every Cultist changes side at the same
                // moment.
                foreach (var entity in Map.Entities)
                {
                    if (entity is Cultist)
                    {
                        (entity as Cultist).Turn(true);
                        ((Cultist)entity).AI.CanFireball = false;

                        ((Cultist)entity).IsFriendly = false;
                        ((Cultist)entity).IsHostile = true;
                    }
                }

                stage++;
                pauseTime = TimeSpan.Zero;
            }

            else if (stage == 3)
            {
                pauseTime += Time.GameElapsed;

                if (pauseTime > TimeSpan.FromSeconds(1.0))
                {
                    stage++;
                }
            }

            else if (stage == 4)
            {
                // Stage 4 remains the final stage and sets Finished on each later update.
                Finished = true;
            }
        }
    }
}
