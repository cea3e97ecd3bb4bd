/*
 * Enemy that throws torches through AITorcher, one projectile at a time, within 2 units of its
 * spawn X. Throw drives the throwing pose, which GetTex shows unless the enemy is dying.
 */
using Brivizo;
using SuperBernieWorld.Sprites;
using SuperBernieWorld;

namespace SuperBernieWorld.Entities
{
	public class TikiTorcher : Entity, IThrower
	{
		public TikiTorcher(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{
		}
		public TikiTorcher(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.TikiTorcherSprite), data, pos)
		{
		}

		public void Throw(double alpha)
		{
			throwing = true;
			throwAlpha = alpha * 2;
			// Same mapping as Republican.Throw: the pose frame is alpha*2, and the pose ends at
			// alpha 1.
			if(alpha >= 1)
				throwing = false;
		}

		protected override SubTexture GetTex()
		{
			if(throwing && !Dying)
				return Sprite.GetPowerUp(throwAlpha);
			return base.GetTex();
		}

		/// <summary>
		/// Before dying, gravity goes back to 1 and the AI is removed. The stomp adds 375 points.
		/// </summary>
		public override bool Stomped()
		{
			GravityScalar = 1;
			SetAI(null);
			Die();
			Score.Value += Points;
			return true;
		}

		public override void Die()
		{
			GravityScalar = 1;
			base.Die();
		}

		protected override BaseAI CreateAI()
		{
			// MinX and MaxX are fixed from X at the moment the AI is created.
			return new AITorcher(this)
			{
				ProjectileMaxCount = 1,
				ThrowAnimFrames = 30,
				MinX = X - 2,
				MaxX = X + 2,
				JumpPeriodScalar = 0.75,
				ThrowPeriodScalar = 0.5
			};
		}
		public override Entity Clone()
		{
			return new TikiTorcher(data, new Vector2(X, Y));
		}

		/// <summary>
		/// Difficulty has no effect on this enemy.
		/// </summary>
		public void SetDifficulty(int n)
		{
		}

		public override bool ApplyMovementPhysics
		{
			get { return false; }
		}
		public override int Points
		{
			get { return 1 * 375; }
		}

        private bool throwing;
		private double throwAlpha;
	}
}
