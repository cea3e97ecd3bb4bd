/*
 * Moves a bullet sideways in quarter-frame substeps of 1/240 s. It goes left when the parent is
 * mirrored and right otherwise, and the accumulator carries leftover time from one update to the
 * next.
 */
using System;
using System.Collections.Generic;

namespace SuperBernieWorld.Entities
{
	public class AIBullet: BaseAI
	{
		public AIBullet(Entity parent): base(parent)
		{
		}
		
		protected override IEnumerable<int> Routine()
		{
			TimeSpan accumulator; // Accumulates time for fixed-time-step updates
			TimeSpan frameTime; // Fixed frame time (60 FPS)
			
			accumulator = TimeSpan.Zero;
			frameTime = TimeSpan.FromSeconds(1.0/60);
			
			while (true)
			{
				accumulator += Time.GameElapsed;
				
				// Each substep moves about 0.01875 × SpeedScalar, so one 60 FPS frame of elapsed
				// time runs four substeps and moves 0.075 × SpeedScalar in all.
				while (accumulator >= frameTime.Divide(4))
				{
					accumulator -= frameTime.Divide(4);
					
					if (Parent.Mirror)
						Parent.X -= 0.018750000000000003 * Parent.SpeedScalar;
					else
						Parent.X += 0.018750000000000003 * Parent.SpeedScalar;
				}
				
				yield return 1;
			}
		}
	}
}
