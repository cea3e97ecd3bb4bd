/*
 * Sets the player's HasKey flag when the player steps on the key, mirrors it on the HUD, and plays
 * a sound.
 */
using Brivizo;
using System;
using System.Collections.Generic;

namespace LD32.Entities {
	public class Key : PickUp {
		public Key() { }

		public Key(LevelScene map, IncrementalID id, int tileX, int tileY) : base(map, id, tileX, tileY) {
			Anims = Animations.KeyAnims;
		}

		public override Entity CreateNew(LevelScene map, IncrementalID id) {
			return new Key(map, id, 0, 0);
		}

		public override Dictionary<string, object> ToState() {
			Dictionary<string, object> map = base.ToState();
			return map;
		}

		public override void FromState(Dictionary<string, object> map) {
			base.FromState(map);
		}

		public override void PickedUp(Entity ent) {
			if(ent.IsPlayer) {
				ent.HasKey = true;

				// The HUD may be absent, in which case only the entity flag is set.
				if(Map.Hud != null)
					Map.Hud.HasKey = true;

				Console.WriteLine("Picked up key");
				Map.Game.PlaySound("kagi1");
			}
		}
	}
}
