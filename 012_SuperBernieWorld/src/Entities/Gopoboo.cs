/*
 * Defines an 800-point enemy that is drawn under other sprites, moves by AIJump and skips movement
 * physics. CanBeKilled is false, so roses and shells in Physics do not kill it.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class Gopoboo : Entity
	{
		public Gopoboo(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{ }
		public Gopoboo(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.GopobooSprite), data, pos)
		{
			DrawUnder = true;
			CanBeKilled = false;
		}
		protected override BaseAI CreateAI()
		{
			return new AIJump(this);
		}
		public override Entity Clone()
		{
			return new Gopoboo(data, new Vector2(X, Y));
		}
		public override void Die()
		{
			// Gravity returns to normal before dying, whatever scalar it held.
			GravityScalar = 1;
			base.Die();
		}

		public override int Points { get { return 800; } }
		public override bool ApplyMovementPhysics { get { return false; } }
	}
}
