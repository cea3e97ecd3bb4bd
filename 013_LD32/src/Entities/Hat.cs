/*
 * Defines pick-up hats that carry a type index from 0 to 3. The index picks the item animation, is
 * saved under "type", and is copied onto the player's Hat when collected. The four subclasses fix
 * that index, and each CreateNew returns a fresh instance of the same subclass at tile 0,0.
 */
using Brivizo;
using System;
using System.Collections.Generic;

namespace LD32.Entities {
	public abstract class Hat : PickUp {
		public Hat() { }

		public Hat(LevelScene map, IncrementalID id, int type, int tileX, int tileY) : base(map, id, tileX, tileY) {
			Type = type;
			Anims = Animations.HatItemAnims[type];
		}

		public override Dictionary<string, object> ToState() {
			Dictionary<string, object> map = base.ToState();
			map["type"] = Type;

			return map;
		}

		public override void FromState(Dictionary<string, object> map) {
			base.FromState(map);
			// The stored value is unboxed as an int, so it must have been saved as one.
			Type = (int)map["type"];
		}

		public override void PickedUp(Entity ent) {
			if(ent.IsPlayer) {
				Console.WriteLine("Picked up hat");
				// Changing the player's hat changes which guests attack it, since guests punch any
				// entity whose hat differs from theirs.
				ent.Hat = Type;
				Map.Game.PlaySound("hat3");
			}
		}

		public int Type {
			get; set;
		}
	}

	public class HatA : Hat {
		public HatA() { }
		public HatA(LevelScene map, IncrementalID id, int tileX, int tileY) : base(map, id, 0, tileX, tileY) { }

		public override Entity CreateNew(LevelScene map, IncrementalID id) {
			return new HatA(map, id, 0, 0);
		}
	}

	public class HatB : Hat {
		public HatB() { }
		public HatB(LevelScene map, IncrementalID id, int tileX, int tileY) : base(map, id, 1, tileX, tileY) { }

		public override Entity CreateNew(LevelScene map, IncrementalID id) {
			return new HatB(map, id, 0, 0);
		}
	}

	public class HatC : Hat {
		public HatC() { }
		public HatC(LevelScene map, IncrementalID id, int tileX, int tileY) : base(map, id, 2, tileX, tileY) { }

		public override Entity CreateNew(LevelScene map, IncrementalID id) {
			return new HatC(map, id, 0, 0);
		}
	}

	public class HatD : Hat {
		public HatD() { }
		public HatD(LevelScene map, IncrementalID id, int tileX, int tileY) : base(map, id, 3, tileX, tileY) { }

		public override Entity CreateNew(LevelScene map, IncrementalID id) {
			return new HatD(map, id, 0, 0);
		}
	}
}
