/*
 * Drives a flying enemy that patrols horizontally around Origin, dives in a straight line at the
 * player when close and in sight, and then flies back to where the dive began. Update runs a small
 * state machine with three states: patrol (with a timed turn at the edge of the range), diving
 * toward a fixed target, and returning. On the first Update, Start runs once and nudges the entity
 * sideways out of solid tiles. CanSeePlayer walks a point from the entity's centre toward the
 * player's centre and fails at the first solid cell. StopDive and CollidedWithTerrain can be
 * called from outside to end a dive or start a turn.
 */
using System;
using Brivizo;
using LoreFinder.Entities;
using LoreFinder.Maps;
using LoreFinderInterface;
using System.Linq;

namespace LoreFinder.AI
{
	public class DiveAI : BaseAI
	{
		/// <summary>
		/// Patrol half-width around Origin, equal to 2.2 tiles.
		/// </summary>
		public const double MaxRadius = Tile.Size * 2 + Tile.Size * 0.2;
		public const double DiveRadius = 3.8500000000000005;
		/// <summary>
		/// Multiplies both movement and animation speed during a dive and the return; the base
		/// values come back when the return ends.
		/// </summary>
		public const double DiveSpeedScalar = 3;

		public Vector2 Origin;

		bool started;
		bool turning;

		TimeSpan turnStartTime;

		bool diving;

		Vector2 diveOrigin;
		Vector2 diveTarget;

		bool returnToOrigin;

		TimeSpan returnStartTime;

		public void Start(Entity entity, Map map)
		{
			// Seeding from the position hash makes the scatter repeatable for an entity placed at
			// the same spot; the first four values are discarded.
			RNG rand = new RNG(entity.Position.GetHashCode());
			rand.Next();
			rand.Next();
			rand.Next();
			rand.Next();

			//Randomize the position.
			int attempts = 0;

			do
			{
				attempts++;
				// Offsets accumulate across attempts, so each retry moves on from the last X tried
				// rather than from the spawn point; after 100 failures the last X is kept.
				entity.X += (rand.NextDouble() * 2 - 1) * MaxRadius;

				bool inTile;
				RectangleF collisionBounds;
				Rectangle collisionTileBounds;
				Collisions.CalculateCollisionAndTileBounds(entity, out collisionBounds, out collisionTileBounds);

				bool inSolid = false;
				foreach (Point pt in collisionTileBounds)
				{
					RectangleF tileBounds = Collisions.GetTileBoundingBox(
						map,
						pt,
						out inTile);

					// Cells flagged inTile are not counted as solid here.
					if (inTile)
						continue;

					if (tileBounds.Intersects(collisionBounds))
					{
						inSolid = true;
					}
				}

				if (!inSolid)
					break;

			} while (attempts < 100);

			started = true;
		}

		public override void Update(Entity entity, Map map)
		{
			Entity player = Core.PlayerEntity;

			if (!started)
			{
				Start(entity, map);
			}

			// Clears movement every frame, so states that set no direction leave the entity still,
			// as while turning or while waiting to return.
			entity.Move(MapDirection.None);

			if (!diving && !returnToOrigin)
			{
				//See if we need to dive.
				double dist = (player.Position - entity.Position).Length();

				if (dist <= DiveRadius && CanSeePlayer(entity, map))
				{
					diving = true;
					diveOrigin = entity.Position;

					// The target is the player's hitbox centre at this moment; later player
					// movement is not tracked.
					diveTarget = new Vector2(
						player.Hitbox.Left + player.Hitbox.Width / 2,
						player.Hitbox.Top + player.Hitbox.Height / 2);

					if (diveTarget.X > entity.X && entity.Mirrored)
					{
						entity.Mirrored = false;
					}
					else if (diveTarget.X < entity.X && !entity.Mirrored)
					{
						entity.Mirrored = true;
					}

					// These casts require the entity to be a Beholder.
					entity.Speed = ((Beholder)entity).BaseSpeed * DiveSpeedScalar;
					entity.Animator.Speed = ((Beholder)entity).BaseAnimationSpeed * DiveSpeedScalar;

					// With diving now set, re-entering Update takes the dive branch, so movement
					// starts in this same frame.
					Update(entity, map);
				}
				else
				{
					if (turning)
					{
						// Stands still for more than a third of a second before flipping facing.
						if (Time.Game - turnStartTime > TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 3))
						{
							turning = false;
							entity.Mirrored = !entity.Mirrored;
						}
					}
					else
					{
						if (entity.Mirrored)
						{
							entity.Move(MapDirection.Left);
						}
						else
						{
							entity.Move(MapDirection.Right);
						}

						double diff = entity.Position.X - Origin.X;

						// Turns only when beyond MaxRadius and still heading away from Origin,
						// e.g. 2.5 tiles right of Origin while facing right; heading back inward
						// never triggers it.
						if (Math.Abs(diff) > MaxRadius &&
							((diff > 0 && !entity.Mirrored) || (diff < 0 && entity.Mirrored)) &&
							!turning)
						{
							turning = true;
							turnStartTime = Time.Game;
						}
					}
				}
			}
			else
			{
				if (returnToOrigin)
				{
					// Waits half a second after the dive ends before flying back.
					if (Time.Game - returnStartTime > TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 2))
					{
						Vector2 vel = diveOrigin - diveTarget;
						if (vel.Length() == 0)
						{
							returnToOrigin = false;
							entity.Position = diveOrigin;
							entity.Speed = ((Beholder)entity).BaseSpeed;
							entity.Animator.Speed = ((Beholder)entity).BaseAnimationSpeed;
							return;
						}

						Vector2 norm = vel.Normalize();

						entity.MoveDirection = norm * entity.Speed;

						// Once the angle from the entity to diveOrigin differs from the angle of
						// the whole return path by more than 0.5, the entity has passed the
						// origin, so it snaps there and speeds return to base.
						if (Math.Abs((diveOrigin - entity.Position).GetRotation(RotationOrigin.PositiveX) - (diveOrigin - diveTarget).GetRotation(RotationOrigin.PositiveX)) > 0.5)
						{
							returnToOrigin = false;
							entity.Position = diveOrigin;
							entity.Speed = ((Beholder)entity).BaseSpeed;
							entity.Animator.Speed = ((Beholder)entity).BaseAnimationSpeed;
						}
					}
				}
				else
				{
					// When target and origin coincide there is no direction, so the dive ends at
					// once.
					Vector2 vel = diveTarget - diveOrigin;
					if (vel.Length() == 0)
					{
						StopDive(entity);
						return;
					}

					Vector2 norm = vel.Normalize();

					entity.MoveDirection = norm * entity.Speed;

					if (Math.Abs((diveTarget - entity.Position).GetRotation(RotationOrigin.PositiveX) - (diveTarget - diveOrigin).GetRotation(RotationOrigin.PositiveX)) > 0.5)
					{
						//Overshot. Stop immediately.
						StopDive(entity);
					}
				}
			}
		}

		bool CanSeePlayer(Entity entity, Map map)
		{
			Entity player = Core.PlayerEntity;

			// A player who is not on this map is never seen.
			if (!map.Entities.Contains(player))
				return false;

			Vector2 start = new Vector2(
				entity.Hitbox.Left + entity.Hitbox.Width / 2,
				entity.Hitbox.Top + entity.Hitbox.Height / 2);

			Vector2 end = new Vector2(
				player.Hitbox.Left + player.Hitbox.Width / 2,
				player.Hitbox.Top + player.Hitbox.Height / 2);

			Vector2 diff = end - start;
			if (diff.Length() == 0)
				return false;

			Vector2 dir = diff.Normalize();

			while (diff.Length() > 0)
			{
				// Steps a quarter unit along dir while more than Tile.Size / 4 remains, then one
				// last step covers the rest, leaving diff at zero so the loop ends.
				Vector2 step = diff.Length() > Tile.Size / 4 ? dir / 4 : diff;
				start += step;
				bool inTile;

				// Each sample point is floored to a tile cell; a non-empty box not flagged inTile
				// blocks sight.
				RectangleF boundingBox = Collisions.GetTileBoundingBox(
					map,
					new Point(Calc.Floor(start.X), Calc.Floor(start.Y)),
					out inTile);

				if (boundingBox != RectangleF.Empty && !inTile)
				{
					return false;
				}

				if (player.Hitbox.Contains(start))
					return true;

				diff -= step;
			}

			return false;
		}

		public void StopDive(Entity entity)
		{
			// Does nothing unless diving, so repeated calls and calls during the return are
			// ignored.
			if (diving)
			{
				diving = false;
				returnToOrigin = true;
				returnStartTime = Time.Game;

				if (diveOrigin.X > entity.X && entity.Mirrored)
				{
					entity.Mirrored = false;
				}
				else if (diveOrigin.X < entity.X && !entity.Mirrored)
				{
					entity.Mirrored = true;
				}
			}
		}

		public void CollidedWithTerrain(Entity entity, Map map, bool horizontal)
		{
			// Hitting terrain ends a dive early; otherwise it starts the same timed turn as
			// reaching the patrol edge.
			if (diving)
			{
				StopDive(entity);
			}
			else
			{
				turning = true;
				turnStartTime = Time.Game;
			}
		}
	}
}
