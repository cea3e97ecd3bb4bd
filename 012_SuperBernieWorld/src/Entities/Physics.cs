/*
 * Advances a map's entities with a fixed-step simulation and resolves their collisions with
 * blocking tiles and with each other. Resolve(map, accumulator) adds the frame's game time to a
 * caller-owned accumulator and rebuilds the shared blocking-layer list. It then runs one step per
 * whole time step: each activated entity's velocity is updated, it is moved in substeps and pushed
 * out of solid tiles. Every TicksPerFrame steps, entity-to-entity contacts are checked.
 * GetCollisions reads the shared list, so it reflects the map last passed to Resolve.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using SuperBernieWorld.Maps;

namespace SuperBernieWorld.Entities
{
	public static class Physics
	{
		/// <summary>
		/// Entity-to-entity checks run once per this many steps, and per-step speeds and
		/// accelerations are divided by it.
		/// </summary>
		public const int TicksPerFrame = 4;
		/// <summary>
		/// Each step's movement is split into this many substeps, with tile collision after each.
		/// </summary>
		public const int StepsPerMove = 2;

		/// <summary>
		/// Added to SpeedY each step after dividing by TicksPerFrame and multiplying by
		/// GravityScalar: 0.006 / 4 = 0.0015 per step at scalar 1. Positive Y is downward.
		/// </summary>
		public const double Gravity = 6.0 / 1000;
		public const double MaxGrav = 400.0 / 1000;

		/// <summary>
		/// MaxAccel caps SpeedY directly, and caps horizontal speed after scaling by run scalar and
		/// dividing by TicksPerFrame.
		/// </summary>
		public const double Accel = 1.0 / 1000;
		public const double MaxAccel = 100.0 / 1000;

		/// <summary>
		/// Counts steps since Reset; only its value modulo TicksPerFrame is used.
		/// </summary>
		private static int ticks;

		/// <summary>
		/// 41666 ticks is about 4.17 ms, roughly 240 steps a second, so entity collisions run about
		/// 60 times a second.
		/// </summary>
		private static TimeSpan timeStep = TimeSpan.FromTicks(41666);

		/// <summary>
		/// Restarts the count so the first entity-collision pass comes after TicksPerFrame steps.
		/// </summary>
		public static void Reset()
		{
			ticks = 0;
		}

		/// <summary>
		/// The accumulator is by ref so time under one step carries over: 10 ms runs two steps and
		/// leaves about 1.67 ms.
		/// </summary>
		public static void Resolve(MapInstance map, ref TimeSpan accumulator)
		{
			var entities = map.Entities;

			accumulator += Time.GameElapsed;

			// Rebuilt each call so GetCollisions sees only this map's blocking layers.
			blockingLayers.Clear();
			foreach (var layer in map.Layers)
			{
				if (layer.Blocks)
					blockingLayers.Add(layer);
			}

			while (accumulator >= timeStep)
			{
				accumulator -= timeStep;

				foreach (var ent in entities.SafeEnumerate())
				{
					if (!ent.Activated)
						continue;
					Resolve(ent, map);
				}

				++ticks;

				if ((ticks % TicksPerFrame) == 0)
				{
					// Runs after every entity has moved in this step.
					ResolveEntityCollisions(map);
				}
			}
		}
		/// <summary>
		/// The first entity's type picks the rule: player touches anything, roses kill non-boss
		/// enemies, bouncing shells kill enemies, other physics enemies turn around. Each pair is
		/// visited from both sides.
		/// </summary>
		private static void ResolveEntityCollisions(MapInstance map)
		{
			for (int i = 0; i < map.Entities.Count; i++)
			{
				var ent = map.Entities[i];
				var bernie = ent as Bernie;
				var shell = ent as IShellEntity;
				var rose = ent as RoseProjectile;

				if (bernie != null)
				{
					var hitbox = ent.GetHitbox();
					// A stomp counts only while airborne and falling.
					bool stomp = !bernie.OnGround && bernie.SpeedY > 0;
					for (int j = 0; j < map.Entities.Count; j++)
					{
						var ent2 = map.Entities[j];
						if (ent2 == ent) continue;
						if (ent2 is Bernie) continue;
						if (!ent2.Activated) continue;
						if (ent2.Dying) continue;
						if (ent2.Dead) continue;

						var hitbox2 = ent2.GetHitbox();
						if (hitbox.Intersects(hitbox2))
						{
							bernie.Touch(ent2, stomp);
						}
					}
				}
				else if (rose != null)
				{
					var hitbox = ent.GetHitbox();
					for (int j = 0; j < map.Entities.Count; j++)
					{
						var ent2 = map.Entities[j];
						if (ent2 == ent) continue;
						if (!ent2.IsEnemy) continue;
						if (ent2.Dying) continue;
						if (ent2.Dead) continue;
						if (!ent2.Activated) continue;
						// Roses pass through bosses without dying.
						if (ent2 is IBoss) continue;

						var hitbox2 = ent2.GetHitbox();
						if (hitbox.Intersects(hitbox2))
						{
							// The rose is used up on any enemy it touches, killable or not.
							if (ent2.CanBeKilled)
								ent2.Die();
							rose.Die();
						}
					}
				}
				else if (shell != null && shell.ShellState.InShell && shell.ShellState.Bouncing)
				{
					var hitbox = ent.GetHitbox();
					for (int j = 0; j < map.Entities.Count; j++)
					{
						var ent2 = map.Entities[j];
						if (ent2 == ent) continue;
						if (!ent2.IsEnemy) continue;
						if (!ent2.Activated) continue;
						if (ent2.Dying) continue;
						if (ent2.Dead) continue;

						var hitbox2 = ent2.GetHitbox();
						if (hitbox.Intersects(hitbox2))
						{
							var shell2 = ent2 as IShellEntity;
							if (shell2 != null && shell2.ShellState.InShell && shell2.ShellState.Bouncing)
							{
								// double kill!
								ent.Die();
								ent2.Die();
							}
							else if (ent2.CanBeKilled)
							{
								// in the direction of the shell?
								if ((ent.Mirror && ent.X >= ent2.X) ||
									(!ent.Mirror && ent.X <= ent2.X))
								{
									// A mirrored shell kills targets at or below its X, an
									// unmirrored one at or above: an unmirrored shell at X 5 kills
									// an enemy at 6, not at 4.
									ent2.Die();
								}
							}
						}
					}
				}
				else
				{
					var hitbox = ent.GetHitbox();

					// Only AIMeander enemies with FlipOnTouch turn around on contact.
					var meander = ent.AI as AIMeander;

					if (ent.ApplyPhysics && ent.IsEnemy)
					{
						for (int j = 0; j < map.Entities.Count; j++)
						{
							var ent2 = map.Entities[j];
							if (ent2 == ent) continue;
							if (!ent2.IsEnemy) continue;
							if (!ent2.Activated) continue;
							if (ent2.Dying) continue;
							if (ent2.Dead) continue;
							if (!ent2.ApplyPhysics) continue;

							var hitbox2 = ent2.GetHitbox();
							if (hitbox.Intersects(hitbox2))
							{
								if (meander != null && meander.FlipOnTouch)
								{
									if ((ent.Mirror && ent.X >= ent2.X) ||
										(!ent.Mirror && ent.X < ent2.X))
									{
										meander.Flip = true;
									}
								}
								var meander2 = ent2.AI as AIMeander;
								if (meander2 != null && meander2.FlipOnTouch)
								{
									// ent2's tests mirror ent's with strict and non-strict
									// comparisons swapped, so at equal X ent flips when mirrored
									// and ent2 when not.
									if ((ent2.Mirror && ent2.X > ent.X) ||
										(!ent2.Mirror && ent2.X <= ent.X))
									{
										meander2.Flip = true;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Steps one entity: dead ones are skipped, dying ones move only with ApplyDeathPhysics,
		/// living ones only with ApplyPhysics.
		/// </summary>
		private static void Resolve(Entity ent, MapInstance map)
		{
			if (ent.Dead)
				return;

			if (ent.Dying)
			{
				if (!ent.ApplyDeathPhysics)
					return;
			}
			else
			{
				if (!ent.ApplyPhysics)
					return;
			}

			bool onGround = false;

			double newSpeedX = ent.SpeedX, newSpeedY = ent.SpeedY;

			var speedScalar = ent.GetRunScalar();

			if (ent.ApplyMovementPhysics)
			{
				// While the jump is held and the entity is rising, gravity drops from 0.006 to
				// 4/1500 (about 0.00267) per frame, giving higher jumps.
				double gravity = (ent.JumpInputEnded || ent.SpeedY >= 0 ? Gravity : (4.0 / 1500)) / TicksPerFrame;
				gravity *= ent.GravityScalar;

				// add gravity first for sure
				newSpeedY = Math.Min(MaxAccel, newSpeedY + gravity);

				if (!ent.Dying)
				{
					if (ent.MoveDir != 0)
					{
						double accel = Accel;
						// Pushing against motion, or from rest where Sign is 0, uses 2.5x accel.
						// Skidding is set only when speed exceeds Accel, so starting from rest
						// never skids.
						if (Math.Sign(ent.MoveDir) != Math.Sign(newSpeedX))
						{
							accel *= 2.5;
							if (Math.Abs(ent.SpeedX) > Accel)
								ent.Skidding = true;
						}
						else
						{
							accel *= speedScalar;
						}
						// At run scalar 1 speed stays within ±0.1 / 4 = ±0.025 per step; without
						// input, friction of 1.75/1000/4 per step moves speed toward 0 without
						// crossing it.
						newSpeedX = Calc.Clamp(newSpeedX + ent.MoveDir * accel / TicksPerFrame, -0.1 * speedScalar / TicksPerFrame, MaxAccel * speedScalar / TicksPerFrame);
					}
					else if (newSpeedX > 0)
						newSpeedX = Calc.Max(0, newSpeedX - 1.75 / 1000 / TicksPerFrame);
					else if (newSpeedX < 0)
						newSpeedX = Calc.Min(0, newSpeedX + 1.75 / 1000 / TicksPerFrame);
				}
				else
				{
					// A dying entity with movement physics loses horizontal speed and only falls.
					newSpeedX = 0;
				}
			}
			else
			{
				// No acceleration or friction here: MoveDir 1 gives 0.1 × 2/3 / 4 ≈ 0.0167 per
				// step at once.
				double gravity = Gravity / TicksPerFrame * ent.GravityScalar;
				newSpeedY = Math.Min(MaxAccel, newSpeedY + gravity);

				newSpeedX = ent.MoveDir * MaxAccel * 2.0 / 3.0 / TicksPerFrame;
			}

			// A dying entity without movement physics keeps its old SpeedX.
			if (!ent.Dying || ent.ApplyMovementPhysics)
				ent.SpeedX = newSpeedX;
			ent.SpeedY = newSpeedY;

			for (int i = 0; i < StepsPerMove; ++i)
			{
				// Horizontal displacement is also scaled by SpeedScalar; vertical is not.
				ent.X += ent.SpeedX * ent.SpeedScalar / StepsPerMove;
				ent.Y += ent.SpeedY / StepsPerMove;

				if (!ent.Dying && ent.CanCollide)
				{
					Rectangle bounds;
					RectangleF hitBounds, feetCube;
					ent.GetCollisionInfo(out bounds, out hitBounds, out feetCube);

					// headCube is the lower half of feetCube (larger Y) and torsoCube the upper;
					// landing tests the lower half, ceilings the upper.
					var headCube = new RectangleF(feetCube.Left, feetCube.Top + feetCube.Height / 2, feetCube.Width, feetCube.Height / 2);
					var torsoCube = new RectangleF(feetCube.Left, feetCube.Top, feetCube.Width, feetCube.Height / 2);

					// When the player rises into tiles, the tile whose centre is horizontally
					// nearest its X is bonked.
					if (ent is Bernie)
					{
						RectangleF best = RectangleF.Empty;
						// Starts larger than any real distance.
						double minDifference = ushort.MaxValue;
						foreach (var coll in GetCollisions(bounds))
						{
							if (ent.SpeedY < 0 && torsoCube.Intersects(coll))
							{
								double diff = Math.Abs((coll.Left + coll.Width / 2) - ent.X);
								if (diff < minDifference)
								{
									minDifference = diff;
									best = coll;
								}
							}
						}
						// Empty means no tile qualified. TileEntities are built at (x + .5, y +
						// 1), so floor of X and round of Y match best.Left and best.Bottom.
						if (best != RectangleF.Empty)
						{
							int left = Calc.Round(best.Left);
							int y = Calc.Round(best.Bottom);
							TileEntity blockEnt = null;
							foreach (var e in map.Entities)
							{
								var te = e as TileEntity;
								if (te != null && Calc.Floor(te.X) == left && Calc.Round(te.Y) == y)
								{
									blockEnt = te;
									break;
								}
							}
							if (blockEnt != null)
							{
								blockEnt.Bonk(map, left, y);
							}
						}
					}
					// Entities left of a tile's centre are pushed left by the overlap, others
					// right: hitBounds.Right 5.3 against Left 5 moves X back 0.3. Speed into the
					// tile is zeroed and the AI notified.
					foreach (var coll in GetCollisions(bounds))
					{
						if (hitBounds.Intersects(coll))
						{
							if (ent.X <= coll.Left + coll.Width / 2)
							{
								ent.X -= hitBounds.Right - coll.Left;
								if (ent.SpeedX > 0)
								{
									ent.SpeedX = 0;
									if (ent.AI != null) ent.AI.OnCollideH();
								}
							}
							else
							{
								ent.X += coll.Right - hitBounds.Left;
								if (ent.SpeedX < 0)
								{
									ent.SpeedX = 0;
									if (ent.AI != null) ent.AI.OnCollideH();
								}
							}
						}
					}

					// Recomputed because the horizontal push may have moved X.
					ent.GetCollisionInfo(out bounds, out hitBounds, out feetCube);
					foreach (var coll in GetCollisions(bounds))
					{
						if (feetCube.Intersects(coll))
						{
							if (ent.SpeedY < 0 && torsoCube.Intersects(coll))
							{
								// Y is the feet, so top of box lands just below the tile.
								ent.SpeedY = 0;
								ent.Y = coll.Bottom + feetCube.Height;
								Audio.PlaySound(AssetType.SfxBounce, 1, 1);
							}
							else if (ent.SpeedY > 0 && headCube.Intersects(coll))
							{
								// Feet are set on the tile top and Land is called.
								ent.SpeedY = 0;
								ent.Y = coll.Top;
								ent.Land();
								onGround = true;
							}
						}
					}

					if (ent is Bernie)
					{
						// Keeps the player from moving left past half its hitbox width from X 0.
						ent.X = Math.Max(hitBounds.Width / 2, ent.X);
					}

					// Reset each substep, so it reflects only the last substep.
					ent.OnGround = onGround;
				}
				else
				{
					ent.OnGround = false;
				}
			}
		}

		/// <summary>
		/// Yields a 1x1 rectangle per non-default tile of each blocking layer inside volume; cells
		/// outside a layer's Area are skipped, and a tile solid in two layers is yielded twice.
		/// </summary>
		public static IEnumerable<RectangleF> GetCollisions(Rectangle volume)
		{
			foreach (var layer in blockingLayers)
			{
				for (int y = volume.Top; y < volume.Bottom; ++y)
				{
					for (int x = volume.Left; x < volume.Right; ++x)
					{
						if (layer.Area.Contains(x, y))
						{
							if (layer.Tiles[x, y] != default(TileID))
								yield return new RectangleF(x, y, 1, 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Static and shared, not per map.
		/// </summary>
		private static List<MapLayer> blockingLayers = new List<MapLayer>();
	}
}
