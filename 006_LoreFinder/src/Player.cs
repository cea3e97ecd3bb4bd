using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using LoreFinder.Entities;
using LoreFinder.Maps;
using LoreFinderInterface;
using LoreFinderGui;
using LoreFinder.Entities.NPCs;

namespace LoreFinder
{
    /// <summary>
    /// Holds the player's scene, entity, ability flags, mana and checkpoint, passing boss, end-game
    /// and corruption calls on to the GameScene. Update refills mana over time, and Mana exposes it
    /// only once Fireball is unlocked.
    /// </summary>
    public class Player
    {
        public GameScene Game;
        public Entity Entity;
        public HashSet<PlayerFlags> Flags;

        private double mana = 1;
        public CheckPoint CheckPoint;

        public Player(GameScene game, Entity entity)
        {
            Game = game;
            Entity = entity;
            Flags = new HashSet<PlayerFlags>();
        }

        public void SetCorruption(int Index, bool checkPoint = false)
        {
            Game.SetCorruption(Index, persistent: true, checkPoint: checkPoint);
            // Only indices 2 to 5 unlock an ability, e.g. index 3 adds StoneSkin; other indices
            // add nothing, and the set ignores repeats.
            if (Index == 2) Flags.Add(PlayerFlags.Fireball);
            else if (Index == 3) Flags.Add(PlayerFlags.StoneSkin);
            else if (Index == 4) Flags.Add(PlayerFlags.ArcaneLeap);
            else if (Index == 5) Flags.Add(PlayerFlags.DimensionalDoor);
        }

        public void Boss()
        {
            Game.Boss();
        }

        public void EndGame()
        {
            Game.EndGame();
        }

        public void Update()
        {
            // Refills a third per second and is capped at 1, so empty to full takes 3 seconds; 0.5
            // seconds adds about 0.167.
            mana = Calc.Clamp(mana + Time.GameElapsed.TotalSeconds / 3, 0, 1);
        }

        public void CreateCheckPoint()
        {
            // Each call replaces the previous snapshot; RestoreCheckPoint needs this to have run
            // at least once.
            CheckPoint = new CheckPoint();
            CheckPoint.Set();
        }

        public void RestoreCheckPoint()
        {
            CheckPoint.Restore();
        }

        /// <summary>
        /// Reads -1 until Fireball is unlocked; writes are clamped to 0..1.
        /// </summary>
        public double Mana { get { return Flags.Contains(PlayerFlags.Fireball) ? mana : -1; } set { mana = Calc.Clamp(value, 0, 1); } }
    }
}
