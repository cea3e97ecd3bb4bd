/*
 * Runs a scripted death for a guest variant, which is possessed only when built with a
 * non-negative type. PrepDeathAnim swaps in the burst animation at one-third scale, and
 * PlayDeathAnim then inflates it back to full size. Explode fires emitters, and LiftOff shrinks
 * the Fab and flies it off screen before the map pans back. Each stage starts the next from a
 * tween's finish callback, so PrepDeathAnim must run before PlayDeathAnim.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Brivizo.Easing;
using Brivizo.Tweening;

namespace LD32.Entities {
	public class Fab : Guest {
		public Fab() { }

		/// <summary>
		/// A negative type is passed on as hat 0 but leaves Possessed false.
		/// </summary>
		public Fab(LevelScene map, IncrementalID id, int type, int tileX, int tileY) : base(map, id, type >= 0 ? type : 0, tileX, tileY) {
			HatAnims = Animations.FabHatAnims;
			DecalAnims = Animations.FabDecalAnims;

			Possessed = type >= 0;
		}

		public override Entity CreateNew(LevelScene map, IncrementalID id) {
			return new Fab(map, id, 0, 0, 0);
		}

		public override Dictionary<string, object> ToState() {
			Dictionary<string, object> map = base.ToState();
			return map;
		}

		public override void FromState(Dictionary<string, object> map) {
			base.FromState(map);
		}

		public void PrepDeathAnim() {
			CanScale = true;
			Scale = new Vector2(1.0 / 3.0);
			Anims = Animations.FabSplodeAnims;

			HatAnims = null;
			DecalAnims = null;
			Hat = -1;

			HatTexture = null;
			DecalTexture = null;
		}

		public void PlayDeathAnim() {
			// Drops the stars that Guest.KnockOut added when this Fab was knocked out.
			if(KoStars != null) {
				Map.RemoveParticle(KoStars);
				KoStars = null;
			}

			Tween.Sequence(
				Tween.Pause(0.15).OnFinish(delegate() {
					Map.Game.PlaySound("inflate", false);
				}),

				Tween.Target(this).ToScaleY(1).DurationCurrent(2.0).EaseCurrent(new BackEase(1.5, EaseMode.Out)).
				ToScaleX(1).DurationCurrent(2.5).EaseCurrent(new ElasticEase(3, 2.0, EaseMode.Out))
			).OnFinish(delegate(TweenSequence t) {
				Explode();
			}).Start();
		}

		public void Explode() {
			TimeSpan dur = TimeSpan.FromSeconds(4);

			ExplosionEmitter em = new ExplosionEmitter(Map, dur, TileX, TileY - 1, 2.5, 3.5);
			em.Interval = em.Interval.Multiply(2);
			Map.AddParticle(em);

			Map.AddParticle(new HatEmitter(Map, dur, TileX, TileY - 1, 2.5, 3.5));

			// Waits for both four-second emitters plus half a second before lifting off.
			Tween.Pause(dur.TotalSeconds + 0.5).OnFinish(LiftOff).Start();
		}

		public void LiftOff() {
			Map.Game.PlaySound("deflate", false);

			Tween.Sequence(
				Tween.Target(this).Duration(1.5).ToScale(new Vector2(1.0 / 3.0)).Ease(
					new BackEase(
						0.66, 
						EaseMode.In
					)
				).OnFinish(delegate(Tween t) {
					Map.Game.PlaySound("blastoff", false);

					Map.AddParticle(new ExplosionEmitter(Map, TimeSpan.FromSeconds(2.33), TileX, TileY + 0.66, 0.8, 0));
				}),

				Tween.Pause(0.33),

				Tween.Generic(() => OffsetY, v => OffsetY = v, Calc.Lerp).Duration(2.0).To(OffsetY - 0.25),
				Tween.Generic(() => OffsetY, v => OffsetY = v, Calc.Lerp).Duration(1.5).To(OffsetY - 450).Ease(CircleEase.In),

				Tween.Pause(1.5)
			).OnFinish(delegate(TweenSequence t) {
				Map.PanBackToBea();
			}).Start();
		}
	}
}
