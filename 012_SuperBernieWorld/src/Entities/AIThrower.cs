/*
 * Runs an enemy that paces between MinX and MaxX, jumps on a random schedule and throws bursts of
 * projectiles. Routine is one per-frame coroutine: it retargets movement with PickTarget and
 * starts jumps and throw bursts once their scheduled game times pass. It then steps the throw
 * animation and sets Y directly along a sine-shaped jump curve, since gravity is disabled. While
 * BossDefeat is set, no new movement, jumps or throws start, but a jump already under way still
 * runs to its end. Subclasses change the jump shape by overriding SetJumpFallHeight.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class AIThrower : BaseAI
	{
		public bool Jumping
		{
			get { return jumping; }
		}

		public bool BossDefeat { get; set; }
		
		public double ThrowPeriodScalar { get; set; }
		public double JumpPeriodScalar  { get; set; }
		
		public int ThrowAnimFrames { get; set; } // Frames to halve the throw animation (should be multiples of 2)
		
		public Sprite ProjectileSprite { get; set; }

		int projectileMinCount = 1;
		public int ProjectileMinCount
		{
			get { return projectileMinCount; }
			set { projectileMinCount = value; }
		}

		int projectileMaxCount = 3;
		public int ProjectileMaxCount
		{
			get { return projectileMaxCount; }
			set { projectileMaxCount = value; }
		}
		
		double minX;
		public double MinX
		{
			get { return minX; }
			// Each bound setter recomputes range from both current bounds.
			set { minX = value; range = maxX - minX; }
		}
		
		double maxX;
		public double MaxX
		{
			get { return maxX; }
			set { maxX = value; range = maxX - minX; }
		}
		
		double range;
		
		bool left;
		
		double target;
		
		TimeSpan nextJumpTime;
		
		// Note: jump and fall height are different
		
		// Normal jump data
		TimeSpan jumpTime;
		const double jumpSeconds = 1; // Time to jump
		protected const double defaultJumpHeight = 3.25;
		protected double jumpHeight;
		protected double fallHeight;
		
		bool jumping;
		double jumpBaseY;
		
		TimeSpan nextThrowTime;
		const double throwSeconds = 0.75; // Time to prepare before next throw
		
		// Throw data
		TimeSpan throwTime;
		bool throwing;
		int throwCount;
		int thrown; // Amount of bullets thrown so far
		
		// For throw animation
		TimeSpan throwAnimElapsed;
		bool throwAnim;
		bool throwAnimThrown;
		
		/// <summary>
		/// The patrol spans the four units left of the spawn X; the fields are set directly here,
		/// so range is computed by hand.
		/// </summary>
		public AIThrower(Entity parent) : base(parent)
		{
			Parent.SpeedScalar = 0.5;
			Parent.CanMirror = false;
			Parent.GravityScalar = 0;
			
			maxX = Parent.X;
			minX = Parent.X - 4;
			range = maxX - minX;
			
			JumpPeriodScalar = 1;
			ThrowPeriodScalar = 1;
			ThrowAnimFrames = 12;
		}
		
		/// <summary>
		/// Picks a target in the half opposite the parent's current side. For example, minX 0, maxX
		/// 4 and X 3 give a target between 0 and 2 with left = true, while an X below 2 gives a
		/// target between 2 and 4.
		/// </summary>
		void PickTarget()
		{
			if (Parent.X >= minX + (range / 2.0))
			{
				target = minX + (range / 2.0) - Core.Random.NextDouble() * (range / 2.0);
				left = true;
			}
			else
			{
				target = minX + (range / 2.0) + Core.Random.NextDouble() * (range / 2.0);
				left = false;
			}
		}
		
		/// <summary>
		/// Called at the start of each jump; the base version makes rise and fall equal, so the
		/// parent lands back at jumpBaseY.
		/// </summary>
		protected virtual void SetJumpFallHeight()
		{
			jumpHeight = defaultJumpHeight;
			fallHeight = defaultJumpHeight;
		}
		
		protected override IEnumerable<int> Routine()
		{
			// The first jump and the first throw each come at a random time within 0.67 s of the
			// routine starting.
			nextJumpTime = Time.Game + TimeSpan.FromSeconds((Core.Random.NextDouble() * 0.67));
			nextThrowTime = Time.Game + TimeSpan.FromSeconds((Core.Random.NextDouble() * 0.67));
			
			PickTarget();
			
			while (true)
			{
				if (!BossDefeat)
				{
					// Once the parent reaches or passes its target in the current direction, a new
					// target is picked on the other half.
					if ((left && Parent.X <= target) || (!left && Parent.X >= target))
						PickTarget();

					if (!jumping && Time.Game >= nextJumpTime)
					{
						jumping = true;
						// The jump is timed from its scheduled time rather than the current one,
						// and the next jump is scheduled from that same time, so late frames do
						// not drift the schedule; the gap is 1 s plus up to 3 s ×
						// JumpPeriodScalar.
						jumpTime = nextJumpTime;
						
						nextJumpTime += TimeSpan.FromSeconds(
							jumpSeconds + Core.Random.NextDouble() * 3.0 * JumpPeriodScalar);
						
						jumpBaseY = Parent.Y;
						
						SetJumpFallHeight();
					}
					
					if (!throwing && Time.Game >= nextThrowTime)
					{
						throwing = true;
						throwTime = TimeSpan.Zero;
						
						nextThrowTime += TimeSpan.FromSeconds(
							throwSeconds + Core.Random.NextDouble() * 1.5 * ThrowPeriodScalar);
						
						// Random.Next excludes its upper bound, so the +1 makes ProjectileMaxCount
						// reachable: the defaults give 1, 2 or 3 throws.
						throwCount = Core.Random.Next(projectileMinCount, projectileMaxCount + 1);
						thrown = 0;
					}
					
					if (left)
						Parent.Move(InputDirection.Left);
					else
						Parent.Move(InputDirection.Right);
					
					// Within a burst, every 6 frames of burst time there is a 33% chance to start
					// an animation, and each animation spawns one projectile at its halfway point.
					if (throwing)
					{
						TimeSpan frameTime; // Fixed frame time (60 FPS)
						
						frameTime = TimeSpan.FromSeconds(1.0 / 60);
					
						throwTime += Time.GameElapsed;
						
						if (throwAnim)
						{
							throwAnimElapsed += Time.GameElapsed;
							
							double progress; // From 0.0-1.0
							// Progress runs over ThrowAnimFrames frames; with the default 12 at 60
							// FPS, the projectile spawns after 0.1 s and the animation ends at 0.2
							// s.
							progress = Calc.Clamp(throwAnimElapsed.Divide(frameTime.Multiply(ThrowAnimFrames)), 0.0, 1.0);
							
							if (progress >= 0.5 && !throwAnimThrown)
							{
								Throw();
								thrown++;
								throwAnimThrown = true;
							}
							
							if (progress >= 1.0)
							{
								throwAnim = false;
								throwAnimThrown = false;
							}
							
							// A parent that implements IThrower receives the progress on every
							// animation frame.
							if (Parent is IThrower)
								((IThrower)Parent).Throw(progress);
						}
						else
						{
							if (throwTime >= frameTime.Multiply(6))
							{
								throwTime -= frameTime.Multiply(6);
								
								if (Core.Random.NextDouble() < 0.33)
								{
									throwAnim = true;
									throwAnimElapsed = TimeSpan.Zero;
								}
							}
							
							// The burst can only end between animations, once the number thrown
							// equals throwCount.
							if (thrown == throwCount)
								throwing = false;
						}
					}
				}
				
				// Y grows downward. The rise takes the first jumpRatio of the second and climbs
				// jumpHeight along a quarter sine, then the fall follows the next quarter sine
				// down by fallHeight. With both heights at 3.25, jumpRatio is 0.5, so at t = 0.25
				// Y is jumpBaseY − sin(π/4)·3.25 ≈ jumpBaseY − 2.30.
				if (jumping)
				{
					double t; // From 0 to 1
					
					t = Calc.Clamp((Time.Game - jumpTime).TotalSeconds / jumpSeconds, 0.0, 1.0);
					
					double jumpRatio; // Percentage of time spent jumping
					double fallRatio; // Percentage of time spent falling
					
					jumpRatio = jumpHeight / (jumpHeight + fallHeight);
					fallRatio = fallHeight / (jumpHeight + fallHeight);
					
					if (t <= jumpRatio)
					{
						Parent.Y = jumpBaseY - Math.Sin(t / jumpRatio / 2 * Math.PI) * jumpHeight;
					}
					else
					{
						double maxY; // Maximum y-offset for jump (when falling)
						
						maxY = jumpBaseY - Math.Sin(Math.PI/2) * jumpHeight;
						Parent.Y = maxY + (1 - Math.Sin(((t - jumpRatio) / fallRatio / 2 + 0.5) * Math.PI)) * fallHeight;
					}
					
					// Snaps to the exact end point, jumpBaseY − jumpHeight + fallHeight, and ends
					// the jump.
					if (t >= 1)
					{
						double maxY; // Maximum y-offset for jump (when falling)
						maxY = jumpBaseY - Math.Sin(Math.PI/2) * jumpHeight;
						Parent.Y = maxY + (1 - Math.Sin(Math.PI)) * fallHeight;
						
						jumping = false;
					}
				}
				
				yield return 1;
			}
		}
		
		/// <summary>
		/// Spawns a TikiTorch half a unit left of the parent and two units above it, using
		/// ProjectileSprite when one is set.
		/// </summary>
		void Throw()
		{
			TikiTorch torch = new TikiTorch(null, new Vector2(Parent.X - 0.5,
			                                                  Parent.Y - 2));
			
			if (ProjectileSprite != null)
				torch.SetSprite(ProjectileSprite);
			
			Core.SpawnEntity(torch);
		}
	}
}
