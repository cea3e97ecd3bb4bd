/*
 * Thrown torch driven by AIThrownProjectile. It is unkillable, has collision disabled and is worth
 * no points.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class TikiTorch : Entity
	{
		public TikiTorch(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{
		}
		public TikiTorch(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.TikiTorchSprite), data, pos)
		{
			CanBeKilled = false;
			CanCollide = false;
		}
		
		protected override BaseAI CreateAI()
		{
			return new AIThrownProjectile(this);
		}
		public override Entity Clone()
		{
			return new TikiTorch(data, new Vector2(X, Y));
		}

		/// <summary>
		/// A 0.67-unit square centred on X within the unit cell above Y, scaled by 16. Example:
		/// X=1, Y=1 gives left 10, top 2, right 21, bottom 13.
		/// </summary>
		public override Rectangle GetHitbox()
		{
			double xsize = 0.67;
			double ysize = 0.67;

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
	}
}
