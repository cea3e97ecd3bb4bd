/*
 * Serves as the base for passable floor items consumed when the player moves onto them:
 * PreEntMoveOn calls the subclass's PickedUp hook, then removes the item from the map.
 */
using Brivizo;
using System.Collections.Generic;

namespace LD32.Entities {
	public abstract class PickUp : Entity {
		public PickUp() { }

		public PickUp(LevelScene map, IncrementalID id, int tileX, int tileY) : base(map, id, tileX, tileY) {
			IsPickUp = true;
			Obstacle = false;
		}

		public override Dictionary<string, object> ToState() {
			Dictionary<string, object> map = base.ToState();
			return map;
		}

		public override void FromState(Dictionary<string, object> map) {
			base.FromState(map);
		}

		public override bool CanPass(Entity ent) {
			return true;
		}

		/// <summary>
		/// Returns true only for the player; other entities moving on leave the item in place.
		/// </summary>
		public override bool CreatesUndoIfMovedOnto(Entity ent) {
			return ent.IsPlayer;
		}

		public override void PreEntMoveOn(Entity ent) {
			if(ent.IsPlayer) {
				PickedUp(ent);
				Map.RemoveEntity(this);
			}
		}

		public virtual void PickedUp(Entity ent) { }

		public override bool IsFloorEntity {
			get { return true; }
		}
	}
}
