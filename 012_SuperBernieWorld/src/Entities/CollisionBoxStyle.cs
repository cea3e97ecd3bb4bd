/*
 * Hitbox styles; Full is an alias of Default, both 0.
 */
namespace SuperBernieWorld.Entities
{
	public enum CollisionBoxStyle
	{
		Default,
		Full = Default,
		Projectile,
	}
}
