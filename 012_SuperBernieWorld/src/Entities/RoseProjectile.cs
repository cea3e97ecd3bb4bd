/*
 * Rose projectile. It is unkillable, not an enemy and worth no points, uses the projectile
 * collision style, and is driven by AIRoseProjectile.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class RoseProjectile : Entity
	{
		public RoseProjectile(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{
		}
		public RoseProjectile(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.RoseProjectileSprite), data, pos)
		{
			CanBeKilled = false;
			collisionStyle = CollisionBoxStyle.Projectile;
		}

		/// <summary>
		/// Dying removes it and plays the bounce sound.
		/// </summary>
		public override void Die()
		{
			Dead = true;
			base.Die();
			Audio.PlaySound(AssetType.SfxBounce, 0.67, 1.5);
		}
		
		protected override BaseAI CreateAI()
		{
			return new AIRoseProjectile(this);
		}
		public override Entity Clone()
		{
			return new RoseProjectile(data, new Vector2(X, Y));
		}

		/// <summary>
		/// A 0.75 by 0.75 box centred on X within the unit cell above Y, scaled by 16. Example:
		/// X=2, Y=3 gives left 26, top 34, right 38, bottom 46.
		/// </summary>
		public override Rectangle GetHitbox()
		{
			double xsize = 0.75;
			double ysize = 1 - 0.25;

			return Rectangle.FromLTRB(
				Calc.Floor((X - xsize / 2) * 16),
				Calc.Floor((Y - 1 + (1 - ysize) / 2) * 16),
				Calc.Floor((X + xsize / 2) * 16),
				Calc.Floor((Y - (1 - ysize) / 2) * 16));
		}

		public override int Points
		{
			get { return 0; }
		}
		public override bool ApplyMovementPhysics
		{
			get { return false; }
		}
		public override bool IsEnemy
		{
			get { return false; }
		}
	}
}
