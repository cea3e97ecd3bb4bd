/*
 * Drives a hat-wearing guest that fights any adjacent entity after it lands or on its turn.
 * PunchTargets picks the response from the two hats: a stronger hat knocks the target out, a
 * weaker one only knocks it back, and any other pairing starts a slap fight that locks both sides.
 * Knocked-out guests become passable and count down through ReduceKoCounter, punching again as
 * soon as they wake. A knocked-out Fab instead gets stars and is handed to the map's FabEnd.
 */
using Brivizo;
using Brivizo.Tweening;
using System;
using System.Collections.Generic;

namespace LD32.Entities {
	public class Guest : Entity {
		public Guest() { }

		public Guest(LevelScene map, IncrementalID id, int type, int tileX, int tileY) : base(map, id, tileX, tileY) {
			Anims = Animations.GuestAnims;
			HatAnims = Animations.GuestHatAnims;

			Hat = type;

			Ko = false;
			KoTurns = 0;

			// Landing after a move triggers the same punch check as a turn, provided the guest has
			// footing.
			OnStoppedMoving += StoppedMoving;
		}

		public override Entity CreateNew(LevelScene map, IncrementalID id) {
			return new Guest(map, id, 0, 0, 0);
		}

		public override void SwitchAnimation(string name) {
			// While locked in a brawl and showing ko, a request for angry is ignored so the brawl
			// pose stays.
			if(Locked && LockSrc != null && CurAnim == "ko" && name == "angry")
				return;

			base.SwitchAnimation(name);
		}

		public override Dictionary<string, object> ToState() {
			Dictionary<string, object> map = base.ToState();
			return map;
		}

		public override void FromState(Dictionary<string, object> map) {
			base.FromState(map);
		}

		public void StoppedMoving(Entity entity) {
			if(HasFooting)
				PunchTargets();
		}

		/// <summary>
		/// Hats 0 to 3 form a cycle in which each beats the next: a guest is strong against (Hat+1)
		/// mod 4 and weak against (Hat+3) mod 4. For example, hat 2 beats 3 and loses to 1, while
		/// against 0 neither holds. Hats outside 0..3 are neither.
		/// </summary>
		public bool IsStrongAgainst(int hat) {
			if(Hat == 0)
				return hat == 1;
			if(Hat == 1)
				return hat == 2;
			if(Hat == 2)
				return hat == 3;
			if(Hat == 3)
				return hat == 0;

			return false;
		}

		public bool IsWeakAgainst(int hat) {
			if(Hat == 0)
				return hat == 3;
			if(Hat == 1)
				return hat == 0;
			if(Hat == 2)
				return hat == 1;
			if(Hat == 3)
				return hat == 2;

			return false;
		}

		public override void SetBrawlParticle() {
			// Needs a lock partner, and skips when the partner already holds an emitter, so a pair
			// shares a single one.
			if(!Locked || LockSrc == null || LockSrc.BrawlParticle != null)
				return;

			ExplosionEmitter em;

			// The emitter sits midway between the two tiles, with its two size arguments swapped
			// to match the fight's direction.
			if(TileX == LockSrc.TileX)
				em = new ExplosionEmitter(Map, TimeSpan.Zero, TileX, Math.Min(TileY, LockSrc.TileY) + Math.Abs(TileY - LockSrc.TileY) / 2 + 0.5, 0.3, 1.3);
			else
				em = new ExplosionEmitter(Map, TimeSpan.Zero, Math.Min(TileX, LockSrc.TileX) + Math.Abs(TileX - LockSrc.TileX) / 2 + 0.5, TileY, 1.3, 0.3);

			Map.AddParticle(em);
			BrawlParticle = em;
			// Both fighters point at the same emitter.
			LockSrc.BrawlParticle = em;
		}

		public void SlapFight(Entity ent) {
			Lock(this, ent);
			Lock(ent, this);

			// Runs after both locks so this guest already has its partner set.
			SetBrawlParticle();
		}

		public static void Lock(Entity ent, Entity src) {
			ent.Locked = true;
			ent.LockSrc = src;
			ent.SwitchAnimation("ko");
		}

		public void KnockOut(Entity ent) {
			Punch(ent, "angry", "ko", false);

			// Any non-Fab stays down for nine turns, counted off by ReduceKoCounter.
			if(!(ent is Fab)) {
				ent.Ko = true;
				ent.KoTurns = 9;
				ent.SetKoParticles();
			} else {
				ent.KoStars = new KoStars(ent.TileX, ent.TileY);
				Map.AddParticle(ent.KoStars);
				Map.FabEnd(ent as Fab);
			}
		}

		public override void SetKoParticles() {
			if(!Ko)
				return;

			KoStars = new KoStars(TileX, TileY);
			KoCount = new KoCount(TileX, TileY);
			KoCount.SetCounter(KoTurns);

			Map.AddParticle(KoStars);
			Map.AddParticle(KoCount);
		}

		public void KnockBack(Entity ent) {
			if(ent.Ko)
				Punch(ent, "angry", "ko", true);
			else
				Punch(ent, "angry", "hurt", true);
		}

		public void Punch(Entity ent, string thisAnim, string thatAnim, bool push) {
			// Horizontal offsets are checked before vertical ones. The punch effect is drawn on
			// the target, which turns to face the puncher and, when push is set, moves one tile
			// away if the map allows. When both share a tile, only the animations change.
			if(this.TileX > ent.TileX) {
				Map.AddParticle(new Punch(Direction.DirLeft, ent.TileX, ent.TileY));
				ent.Facing = Direction.DirRight;

				if(push && Map.CanMoveTo(ent, ent.TileX - 1, ent.TileY)) {
					ent.TileX--;
					MovedToTile(ent, ent.TileX, ent.TileY);
				}
			} else if(this.TileX < ent.TileX) {
				Map.AddParticle(new Punch(Direction.DirRight, ent.TileX, ent.TileY));
				ent.Facing = Direction.DirLeft;

				if(push && Map.CanMoveTo(ent, ent.TileX + 1, ent.TileY)) {
					ent.TileX++;
					MovedToTile(ent, ent.TileX, ent.TileY);
				}
			} else if(this.TileY > ent.TileY) {
				Map.AddParticle(new Punch(Direction.DirUp, ent.TileX, ent.TileY));
				ent.Facing = Direction.DirDown;

				if(push && Map.CanMoveTo(ent, ent.TileX, ent.TileY - 1)) {
					ent.TileY--;
					MovedToTile(ent, ent.TileX, ent.TileY);
				}
			} else if(this.TileY < ent.TileY) {
				Map.AddParticle(new Punch(Direction.DirDown, ent.TileX, ent.TileY));
				ent.Facing = Direction.DirUp;

				if(push && Map.CanMoveTo(ent, ent.TileX, ent.TileY + 1)) {
					ent.TileY++;
					MovedToTile(ent, ent.TileX, ent.TileY);
				}
			}

			ent.SwitchAnimation(thatAnim);
			this.SwitchAnimation(thisAnim);
		}

		public void TakeTurn() {
			if(Ko || Locked || !HasFooting)
				return;

			PunchTargets();
		}

		public void PunchTargets() {
			if(Locked)
				return;

			// Checks every entity exactly one tile away along a row or column; diagonal neighbors
			// are skipped.
			for(int i = 0; i < Map.Entities.Count; i++) {
				Entity ent = Map.Entities[i];

				if(Math.Abs(ent.TileX - this.TileX) == 1 && ent.TileY - this.TileY == 0 || Math.Abs(ent.TileY - this.TileY) == 1 && ent.TileX - this.TileX == 0) {
					// Entities with the same hat are left alone, except that a possessed guest
					// still attacks a Player.
					if(Hat != ent.Hat || (Possessed && ent is Player)) {
						if(!(ent is PickUp || ent is Door || ent is Switch)) {
							if(ent.IsPlayer) {
								KnockBack(ent);
								Map.Pause(Engine.PunchPause);
								Map.Game.PlaySound("pow");
							} else if(!ent.Ko && !ent.Locked && ent.HasFooting) {
								if(IsStrongAgainst(ent.Hat) && HasFooting) {
									Console.WriteLine("Giga drill paaaaanch!");

									KnockOut(ent);
									Map.Pause(Engine.PunchPause);
									Map.Game.PlaySound("pow");
								} else if(IsWeakAgainst(ent.Hat) || !HasFooting) {
									Console.WriteLine("Meh punch. :<");

									KnockBack(ent);
									Map.Pause(Engine.PunchPause);
									Map.Game.PlaySound("pow");
								} else if(HasFooting) {
									Console.WriteLine("Omg slapfight!");

									SlapFight(ent);
									Map.Pause(Engine.PunchPause);
									Map.Game.PlaySound("pow");
								}
							}
						}
					}
				}
			}
		}

		public void ReduceKoCounter() {
			if(!Ko)
				return;

			// Starting from nine, the ninth call reaches zero and wakes the guest, which clears
			// its particles and punches right away.
			--KoTurns;

			if(KoTurns == 0) { // Wake up
				Ko = false;

				Map.RemoveParticle(KoStars);
				Map.RemoveParticle(KoCount);

				SwitchAnimation("stand");
				PunchTargets();
			} else
				KoCount.SetCounter(KoTurns);
		}

		public override bool CanPass(Entity ent) {
			// A knocked-out guest can be walked through.
			return Ko || base.CanPass(ent);
		}

		public override bool Acting {
			get { return Moving || CurAnim == "angry"; }
		}
	}
}
