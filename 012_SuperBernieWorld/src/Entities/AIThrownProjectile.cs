/*
 * Launches a projectile upward with reduced gravity and keeps it moving left every frame,
 * whichever way the parent faces.
 */
using System.Collections.Generic;

namespace SuperBernieWorld.Entities
{
	public class AIThrownProjectile: BaseAI
	{
		public AIThrownProjectile(Entity parent): base(parent)
		{
			Parent.SpeedScalar = 1.33;
			Parent.GravityScalar = 0.45;
		}
		
		protected override IEnumerable<int> Routine()
		{
			Parent.SpeedY = -0.05;
			
			while (true)
			{
				Parent.Move(InputDirection.Left);
				yield return 1;
			}
		}
	}
}
