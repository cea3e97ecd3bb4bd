/*
 * Plays the boss intro as a stage machine: each Update call checks the stage counter and moves it
 * on once that stage's condition holds. The player walks east until past x 5 and the boss doors
 * close, then the boss is revealed and tweened down and left. Update then waits on its land, stand
 * and roar animations before the screen darkens and the closing text fades in. Stage 3 has no
 * branch; only the horizontal tween's finish callback moves it to 4. ShowText closes the game
 * container on Enter or a gamepad press.
 */
using System;
using LoreFinder.Maps;
using Brivizo;
using LoreFinder.Entities;
using LoreFinder.Graphics;
using LoreFinder.Tweening;
using LoreFinderInterface;
using Brivizo.Tweening;
using Brivizo.Easing;

namespace LoreFinder
{
    class AlgarottCutscene : Cutscene
    {
        public static Point MapPos = new Point(18, 11);

		int stage;

		TimeSpan pauseTime;

		/// <summary>
		/// Returns the first Algarott among the map entities, or null if there is none; stages 1
		/// onward use it without a null check.
		/// </summary>
		private Algarott Boss
		{
			get
			{
				foreach (Entity e in this.Map.Entities) {
					var alg = e as Algarott;
					if (alg != null) {
						return alg;
					}
				}
				return null;
			}
		}

		bool roarStarted;
		double textAlpha = 0;
		bool showText = false;

		static Action<TweenSequence> bt;


		public AlgarottCutscene(GameScene game) : base(game)
		{
		}

		public override void Update()
		{
			var you = Core.PlayerEntity;


			var alg = Boss;


			if (this.stage == 0)
			{
				Game.PlayMusic (AssetType.MusicAlg);
				you.Move (MapDirection.East);
				// Stage 0 runs every frame, pushing the player east until X passes 5, then stops
				// the player and closes every door flagged BossDoor.
				if (you.Position.X > 5)
				{
					this.stage++;
					you.Move(MapDirection.None);

					foreach (Entity e in this.Map.Entities)
					{
						var door = e as Door;
						if (door != null && door.BossDoor )
						{						
							door.Close(true);
						}
					}
				}
			}
			else if (this.stage == 1)
			{
				alg.Color = Brivizo.Color.White;
				alg.Invisible = false;
				alg.Animator.ChangeAnimation("emerge", false);
				alg.Animator.QueueAnimation ("leapdown");
				++this.stage;
				alg.Position = new Brivizo.Vector2 (22, 9);
			}
			else if (this.stage == 2)
			{
				var time = 0.8;

				// The stage becomes 3 before the tweens start, so this block runs once; Update
				// then idles until the second tween finishes after 0.1 + 0.8 = 0.9 seconds and
				// moves the stage to 4.
				++this.stage;
				Tween.Target(alg, Core.RenderTweens)
					.FromY (9)
					.ToY (10)
					.Delay (.1)
					.Duration (time)
					.Ease(Brivizo.Easing.SineEase.InOut)
					.Start ();

				Tween.Target(alg, Core.RenderTweens)
					.FromX (22)
					.ToX (13)
					.Delay (.1)
					.Duration (time)
					.OnFinishCurrent (()=> { this.stage++; })
					.Ease(Brivizo.Easing.SineEase.Out)
					.Start ();

				if (alg.Animator.CurrentAnimation.Name == "leapdown") 
				{
				}
			}
			else if (this.stage == 4)
			{
				alg.SetAlgAnimation ("land");
				alg.Animator.QueueAnimation("stand");
				++this.stage;
			}
			else if (this.stage == 5)
			{
				if (alg.Animator.CurrentAnimation.Name == "stand")
				{
					alg.Animator.QueueAnimation("roar");
					++this.stage;
				}
			}
			else if (this.stage == 6)
			{
				if (alg.Animator.CurrentAnimation.Name == "roar")
				{
					// Darkening begins 1.5 seconds after the roar is seen and runs on its own,
					// apart from the stage counter.
					Tween.Pause(1.5, (Core.RenderTweens)).OnFinish(()=>DarkenScreen()).Start();
					alg.Animator.QueueAnimation("stand");

					++this.stage;
				}
			}
			else if (this.stage == 7)
			{
				if (alg.Animator.CurrentAnimation.Name != "roar")
				{
					++this.stage;
					pauseTime = TimeSpan.Zero;
				}
			}
			else if (this.stage == 8)
			{
				++this.stage;
				ShowText();
			}
			else if (this.stage == 9 && showText)
			{
					 // Drawn every frame once showText is set, with the colour scaled by textAlpha
					 // so the text fades in from 0 to 1.
					 Core.MainFont.QueueDrawInto ("This is the end of the demo.\nThanks for playing!\n\nRemember to back the Kickstarter at\nwww.gamestudio.example",
						new Rectangle (0, 0, Core.MapSizePixels.Width, Core.MapSizePixels.Height),
				                             Core.Colors.ScrollPickupPower*textAlpha);
			}
			this.pauseTime = TimeSpan.Zero;
		}

		void ShowText () 
		{
			// After a 0.5 second delay the alpha rises from 0 to 1 over 1 second, then the
			// sequence waits for Enter or a gamepad press and closes the container.
			Tween.Sequence (new IBaseTween[] {
				Tween.Double ().From (0).To (1).Duration (1).OnStart(()=>{showText = true;}).OnTick(alpha => (textAlpha) = alpha).Delay(.5),
				Tween.WaitUntil (t => Game.Container.Input.GetKey (Key.Enter).State == KeyState.Pressed || Game.Container.Input.Gamepad()[GamepadButtons.All].IsPressed)
					.OnFinish(() => Game.Container.Close()),
			}).Start ();
		}

		void DarkenScreen()
		{
			// The tween writes the captured local f, and OnTick copies it into FlashAlpha, so the
			// black flash goes from 0 to 1 over 2 seconds after a 0.5 second delay, then holds for
			// a 2 second pause.
			var f = 0.0;
			var t = Tween.Sequence (Game.Tweens, new IBaseTween[] {
				Tween.Generic (() => f, v => f = v, Calc.Lerp).From (0).To (1).Delay (.5).Duration (2).OnTick (v => Game.FlashAlpha = f).OnStart(() => Game.FlashColor = Color.Black),
				Tween.Pause (2),
			});

			var ot = t.OnFinish (u => {
			});

			ot.Start ();
		}
    }
}
