/*
 * Delegate type that takes one Entity argument and returns nothing.
 */
namespace LD32.Entities
{
	public delegate void StoppedMovingHandler(Entity entity);
}
