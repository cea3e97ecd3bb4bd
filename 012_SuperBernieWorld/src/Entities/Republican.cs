/*
 * Boss that faces left at spawn and throws money bags through AIThrower. SetDifficulty raises the
 * projectile counts, but only when the AI is created. Throw drives the throwing pose, which GetTex
 * shows unless TextureOverride is set.
 */
using Brivizo;
using SuperBernieWorld.Sprites;
using System;
using SuperBernieWorld;

namespace SuperBernieWorld.Entities
{
	public class Republican : Entity, IBoss, IThrower
	{
		public Republican(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{
		}
		public Republican(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.RepublicanSprite), data, pos)
		{
			Mirror = true;
		}

		/// <summary>
		/// Given throw progress alpha, the pose frame is alpha*2; for example, 0.5 gives frame 1.0.
		/// The pose ends once alpha reaches 1.
		/// </summary>
		public void Throw(double alpha)
		{
			throwing = true;
			throwAlpha = alpha * 2;
			if(alpha >= 1)
				throwing = false;
		}

        protected override SubTexture GetTex()
        {
            // TextureOverride wins whenever it is set. If it returns null, the default frame is
            // used even during a throw.
            if (TextureOverride != null) return TextureOverride() ?? base.GetTex();
            if (throwing)
                return Sprite.GetPowerUp(throwAlpha);
            return base.GetTex();
        }
		
		protected override BaseAI CreateAI()
		{
			var thrwr = new AIThrower(this)
			{
				ProjectileSprite = Assets.Get<Sprite>(AssetType.MoneyBagSprite)
			};
			// Difficulty is read only here, so SetDifficulty must be called before the AI is
			// created to have any effect.
			ApplyDifficulty(thrwr);
			return thrwr;
		}
		public override Entity Clone()
		{
			return new Republican(data, new Vector2(X, Y));
		}

        public void SetDifficulty(int n)
        {
            difficulty = n;
        }

        private void ApplyDifficulty(AIThrower throwAI)
        {
            if (throwAI != null)
            {
                // Difficulty 1 adds 2 to the max. Difficulty 2 adds 1 to the min and 1 to the max,
                // then falls into case 1 for +2 more, so the max gains 3 in total. Any other value
                // changes nothing.
                switch (difficulty)
                {
                    case 1:
                        throwAI.ProjectileMaxCount += 2;
                        break;
                    case 2:
                        throwAI.ProjectileMinCount += 1;
                        throwAI.ProjectileMaxCount += 1;
                        goto case 1;
                }
            }
        }

		public override bool ApplyMovementPhysics
		{
			get { return false; }
		}
		public override int Points
		{
			get { return 5 * 500; }
		}

		public Func<SubTexture> TextureOverride { get; set; }

		public bool IsFlamingHotCheeto
		{
			get { return false; }
		}

		private bool throwing;
		private double throwAlpha;
        private int difficulty;
	}
}
