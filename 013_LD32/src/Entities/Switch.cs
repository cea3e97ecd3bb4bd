/*
 * Toggles a passable floor switch when it is stepped on, flipping its listed target tiles on the
 * map, pausing briefly and playing a sound. A once switch ignores every step after the first. Its
 * state, once flag, switched flag, sound and targets are saved and restored by key.
 */
using System;
using System.Collections.Generic;
using Brivizo;

namespace LD32.Entities {
	public class Switch : Entity {
		public Switch() { }

		public Switch(LevelScene map, IncrementalID id, int tileX, int tileY, int theme, bool once, string sound, List<Brivizo.Point> targets) : base(map, id, tileX, tileY) {
			SwitchFloorTheme(theme);

			this.targets = targets;
			this.once = once;
			this.sound = sound;
		}

		public override Entity CreateNew(LevelScene map, IncrementalID id) {
			return new Switch(map, id, 0, 0, 0, false, null, null);
		}

		public override Dictionary<string, object> ToState() {
			Dictionary<string, object> map = base.ToState();

			map["state"] = state;
			map["once"] = once;
			map["switched"] = switched;
			map["sound"] = sound;
			map["targets"] = targets;

			return map;
		}

		public override void FromState(Dictionary<string, object> map) {
			base.FromState(map);

			state = (bool)map["state"];
			once = (bool)map["once"];
			switched = (bool)map["switched"];
			sound = (string)map["sound"];
			targets = (List<Brivizo.Point>)map["targets"];
		}

		public override bool CanPass(Entity ent) {
			return true;
		}

		public override bool CreatesUndoIfMovedOnto(Entity ent) {
			return ent.IsPlayer;
		}

		public override void EntMovedOn(Entity ent) {
			base.EntMovedOn(ent);

			// switched is set only after a step that flips, so a once switch fires exactly one
			// time.
			if(once && switched)
				return;

			FlipState();

			Map.Pause(TimeSpan.FromSeconds(0.1));

			// An empty sound means silence, and null falls back to the "switch" sound.
			if(sound != "")
				Map.Game.PlaySound(sound ?? "switch", false);

			if(ent.KeepMoving)
				ent.SwitchAnimation("stand");

			switched = true;
		}

		/// <summary>
		/// Passes the new state to each target tile, then shows on or default to match.
		/// </summary>
		public virtual void FlipState() {
			this.state = !this.state;

			foreach(Brivizo.Point tar in targets) {
				Map.SwitchTile(tar, state);
			}

			SwitchAnimation(state ? "on" : "default");
		}

		public bool State {
			get { return state; }
			// Unlike FlipState, this only updates the animation and leaves the target tiles alone.
			set {
				state = value;
				SwitchAnimation(state ? "on" : "default");
			}
		}

		public override bool IsFloorEntity {
			get { return true; }
		}

		public override void SwitchFloorTheme(int floor) {
			// Themes outside 0..5 are clamped to the nearest end.
			Anims = Animations.SwitchAnims[Brivizo.Calc.Clamp(floor, 0, 5)];
		}

		public override bool FloorSkinned {
			get { return true; }
		}

		private bool state;

		private List<Brivizo.Point> targets;
		private bool once;
		private bool switched;
		private string sound;
	}
}
