/*
 * Moves a ground enemy back and forth in separate walks with pauses between them, and optionally
 * fires at the player when it can see them straight ahead. After each pause the entity flips its
 * facing and walks. A walk ends when the ground ahead has a gap or when CollidedWithTerrain
 * reports a horizontal hit. Fireballs are limited by FireballFrequency and need a clear horizontal
 * line to the player.
 */
using System;
using Brivizo;
using LoreFinder.Entities;
using LoreFinder.Maps;
using LoreFinderInterface;
using System.Linq;

namespace LoreFinder.AI
{
	public class HWalkAI : BaseAI
	{
		bool walking;

		TimeSpan lastWalkTime;
		TimeSpan lastFireballTime;
		
		public TimeSpan FireballFrequency = TimeSpan.FromTicks(TimeSpan.TicksPerSecond);
		public bool CanWalk = true;
		public bool CanFireball;

		public override void Update(Entity entity, Map map)
		{
			// Clearing movement every frame keeps the entity standing during the pause between
			// walks.
			entity.Move(MapDirection.None);

			if (CanWalk)
			{
				if (!walking)
				{
					// The pause is two-thirds of a second for fireball casters and one second
					// otherwise; each walk goes the opposite way from the last.
					if (Time.Game - lastWalkTime >= TimeSpan.FromTicks(CanFireball ? TimeSpan.TicksPerSecond * 2 / 3 : TimeSpan.TicksPerSecond))
					{
						entity.Mirrored = !entity.Mirrored;

						entity.Move(entity.Mirrored ? MapDirection.Left : MapDirection.Right);
						walking = true;
					}
				}
				else
				{
					// Probe strip under the leading side: from Position.X to the outer collision
					// edge in the facing direction, reaching a quarter tile below the lowest
					// collision bottom.
					RectangleF inner = RectangleF.FromLTRB(
						entity.Mirrored ? Math.Min(entity.CollisionH.Left, entity.CollisionV.Left) : entity.Position.X,
						Math.Max(entity.CollisionH.Bottom, entity.CollisionV.Bottom),
						entity.Mirrored ? entity.Position.X : Math.Max(entity.CollisionH.Right, entity.CollisionV.Right),
						Math.Max(entity.CollisionH.Bottom, entity.CollisionV.Bottom) + Tile.Size / 4);

					Rectangle fill = Rectangle.FromLTRB(
						Calc.Floor(inner.Left),
						Calc.Floor(inner.Top),
						Calc.Ceiling(inner.Right),
						Calc.Ceiling(inner.Bottom));

					foreach (Point pt in fill)
					{
						bool inTile;
						RectangleF bounds = Collisions.GetTileBoundingBox(map, pt, out inTile);

						// Any cell with no tile ends the walk before the step, so the entity stops
						// at ledges.
						if (bounds == RectangleF.Empty)
						{
							walking = false;
							lastWalkTime = Time.Game;
							return;
						}
					}

					entity.Move(entity.Mirrored ? MapDirection.Left : MapDirection.Right);
				}
			}

			if (CanFireball && Time.Game - lastFireballTime >= FireballFrequency && CanSeePlayer(entity, map))
			{
				entity.Cast(map, true);
				lastFireballTime = Time.Game;
			}
		}

		bool CanSeePlayer(Entity entity, Map map)
		{
			Entity player = Core.PlayerEntity;

			if (!map.Entities.Contains(player))
				return false;

			// Looks only the way the entity faces, and never sees a player at exactly the same X.
			int dir = entity.Mirrored ? -1 : 1;
			double diff = player.X - entity.X;

			if (diff == 0)
			{
				return false;
			}
			else if (diff > 0 && dir < 0) //Optimization: can't be found if looking the wrong way.
			{
				return false;
			}
			else if (diff < 0 && dir > 0)
			{
				return false;
			}

			// The sight line runs horizontally from a third of the way down the hitbox, in steps
			// of at most one unit, and stops at the first solid cell or at the player's hitbox.
			Vector2 pos = new Vector2(
				entity.Hitbox.Left + entity.Hitbox.Width / 2,
				entity.Hitbox.Top + entity.Hitbox.Height / 3);

			diff = Math.Abs(diff);

			while (diff > 0)
			{
				bool inTile;
				double step = (diff > 1 ? 1 : diff) * dir;
				pos += new Vector2(step, 0);

				RectangleF boundingBox = Collisions.GetTileBoundingBox(
					map,
					new Point(Calc.Floor(pos.X), Calc.Floor(pos.Y)),
					out inTile);

				if (boundingBox != RectangleF.Empty && !inTile)
				{
					return false;
				}

				if (player.Hitbox.Contains(pos))
					return true;

				diff -= Math.Abs(step);
			}

			return false;
		}
		
		public void CollidedWithTerrain(Map map, bool horizontal)
		{
			// Only horizontal collisions end a walk and restart the pause timer.
			if (horizontal)
			{
				walking = false;
				lastWalkTime = Time.Game;
			}
		}
	}
}
