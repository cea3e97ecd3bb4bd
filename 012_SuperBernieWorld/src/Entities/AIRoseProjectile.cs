/*
 * Flies a projectile forward in its facing direction with reduced gravity, bouncing upward each
 * time it lands and dying on any sideways collision.
 */
using System.Collections.Generic;

namespace SuperBernieWorld.Entities
{
	public class AIRoseProjectile: BaseAI
	{
		public AIRoseProjectile(Entity parent): base(parent)
		{
			Parent.SpeedScalar = 2.8;
			Parent.GravityScalar = 0.67;
		}
		
		protected override IEnumerable<int> Routine()
		{
			// Starts with a small downward speed; the negative SpeedY set in OnLand pushes the
			// projectile back upward.
			Parent.SpeedY = 0.010000000000000002;
			
			while (true)
			{
				if (Parent.Mirror)
					Parent.Move(InputDirection.Left);
				else
					Parent.Move(InputDirection.Right);
				
				yield return 1;
			}
		}
		
		public override void OnCollideH()
		{
			Parent.Die();
		}

		public override void OnLand()
		{
			Parent.SpeedY = -0.033;
		}
	}
}
