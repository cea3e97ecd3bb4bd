/*
 * Non-physics, unkillable entity driven by AIBullet and worth 1000 points. It plays the fire sound
 * once, on the first activation that has a sprite.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class Fire : Entity
	{
		public Fire(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{
		}
		public Fire(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.FireSprite), data, pos)
		{
			ApplyPhysics = false;
			CanBeKilled = false;
		}

		public override void Activate()
		{
			base.Activate();
            // playedSound stops later activations from replaying the sound. A null sprite skips
            // it.
            if (!this.playedSound && this.Sprite != null)
            {
                this.playedSound = true;
                Audio.PlaySound(AssetType.SfxFire, 1.0, 1.0);
            }
		}
		
		protected override BaseAI CreateAI()
		{
			return new AIBullet(this);
		}
		public override Entity Clone()
		{
			return new Fire(data, new Vector2(X, Y));
		}

		public override bool ApplyMovementPhysics
		{
			get { return false; }
		}

		public override int Points
		{
			get { return 1000; }
		}

        private bool playedSound;
	}
}
