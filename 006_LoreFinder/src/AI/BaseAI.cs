/*
 * Abstract per-frame behaviour that subclasses apply to an entity on its map.
 */
using LoreFinder.Maps;
using LoreFinder.Entities;

namespace LoreFinder.AI
{
	public abstract class BaseAI
	{
		public abstract void Update(Entity entity, Map map);
	}
}
