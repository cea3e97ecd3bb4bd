/*
 * Base for scripted sequences run against a GameScene; subclasses implement Update and raise
 * Finished, and Map reads Game.Map.
 */
using LoreFinder;
using LoreFinder.Maps;

namespace LoreFinder
{
    public abstract class Cutscene
    {
        public GameScene Game;
        public bool Finished;

        public abstract void Update();

        public Cutscene(GameScene game)
        {
            this.Game = game;
        }

        public Map Map
        {
            get
            {
                return Game.Map;
            }
        }
    }
}
