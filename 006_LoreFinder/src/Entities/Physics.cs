/*
 * Advances an entity by one step: gravity and a timed, decaying jump adjust its external velocity,
 * then that velocity plus its own movement is scaled by elapsed time into position.
 */
using System;
using Brivizo;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
	public static class Physics
	{
		public const double TerminalVelocity = 0.35;
		public static TimeSpan MaxJumpTime = TimeSpan.FromTicks(3000000);

		public static void ApplyTo(Entity entity, Map map, TimeSpan elapsed)
		{
			if (entity.ApplyGravity)
			{
				if (!entity.OnGround)
				{
					if (entity.Jumping)
					{
						entity.JumpElapsed += elapsed;

						// The fraction of MaxJumpTime spent so far, clamped to 0..1; upward speed
						// falls linearly from JumpSpeed to zero over that span.
						var p = Calc.Clamp(entity.JumpElapsed.Divide(MaxJumpTime), 0, 1);

						entity.ExtDirection = new Vector2(entity.ExtDirection.X, -Calc.Lerp(entity.JumpSpeed, 0, p));

						// At p = 1 the speed reaches zero, so the jump ends and falling takes
						// over.
						if (entity.ExtDirection.Y >= 0)
						{
							entity.Jumping = false;
						}
					}
					else
					{
						// Falling adds elapsed seconds to Y, clamped to -0.06..0.35; for example Y
						// 0.3 plus 0.1 s gives 0.4, which is capped at 0.35.
						entity.ExtDirection = new Vector2(entity.ExtDirection.X, Math.Min(TerminalVelocity, Math.Max(-0.06, entity.ExtDirection.Y + elapsed.TotalSeconds)));

						// This records the game time once, only while the entity has no jumps and
						// no start time yet.
						if (entity.Jumps == 0 && entity.JumpStartTime == TimeSpan.Zero)
						{
							entity.JumpStartTime = LoreFinderInterface.Time.Game;
						}
					}
				}
			}

			entity.CombinedDirection = entity.ExtDirection + entity.MoveDirection;
			// The PhysicsStep factors cancel, so velocity is in units per 1/60 s; an elapsed time
			// of 1/30 s moves twice CombinedDirection.
			entity.Position += entity.CombinedDirection * elapsed.Divide(Core.PhysicsStep) / TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60).Divide(Core.PhysicsStep);
		}
	}
}
