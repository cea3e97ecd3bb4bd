/*
 * Base for per-frame boss scripts bound to a GameScene, whose Map property reads straight through
 * to that scene.
 */
using LoreFinder.Maps;

namespace LoreFinder
{
	public abstract class BossLogic
	{
		public GameScene Game;
		public bool Finished;
		public Map Map { get { return Game.Map; } }

		public abstract void Update();

		public BossLogic(GameScene game)
		{
			Game = game;
		}
	}
}
