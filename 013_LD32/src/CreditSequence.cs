/*
 * Plays a credits roll: the credit lines scroll up over a series of level scenes, then a
 * commendation scene closes the sequence. Start sizes the text, measures the total height and
 * starts one scroll tween, while Update swaps in each level scene as its time slot runs out.
 * StartScene hides the player, walks it to the door and fades to black in each slot, and it builds
 * the timed ending for the commendation scene. Cancel fades the text and scene out and then sets a
 * flag, which the next Update handles by jumping to the commendation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using Brivizo.Easing;
using Brivizo.Tweening;
using LD32.Entities;
using Json = LD32.Json;

namespace LD32
{
	public class CreditSequence : Scene, ISceneInput
	{
		/// <summary>
		/// The whole scroll length, split evenly across the level scenes: four scenes give 28
		/// seconds each.
		/// </summary>
		TimeSpan scrollTime = TimeSpan.FromSeconds(112);
		Brivizo.HdrColors textColors, captionColors;
		/// <summary>
		/// nextScene is the absolute time at which Update moves on to the next scene, and
		/// StartScene pushes it forward one slot on each call.
		/// </summary>
		TimeSpan timePerScene, nextScene;
		LevelScene currentScene;
		IBaseTween textTween;
		bool skipped = false;

		List<LevelScene> scenes;
		List<string> lines;
		double textSize = 40, lineHeight, lineAscent;
		double captionSize = 30, captionHeight, captionAscent;
		double totalHeight = 0;
		double startY;
		double textAlpha = 1;
		LevelScene commendation;

		/// <summary>
		/// Multiplied into the current scene's color on every Update, so it stays white except
		/// while Cancel fades it toward black.
		/// </summary>
		Brivizo.Color cancelColor = Brivizo.Color.White;
		/// <summary>
		/// Set by Cancel's finish callback and cleared by the next Update, so scenes are only
		/// swapped on the update path.
		/// </summary>
		bool skipToCommendation = false;
		IBaseTween sceneTween;

		public CreditSequence(String name, Game game, int scale, LevelScene commendation, params LevelScene[] levels) : this(name, game, scale, commendation, (IEnumerable<LevelScene>)levels) { }

		public CreditSequence(String name, Game game, int scale, LevelScene commendation, IEnumerable<LevelScene> levels) : base(game, 1)
		{
			this.commendation = commendation;
			this.scenes = new List<LevelScene>(levels);
			if (!Story.Text.TryGetValue(name, out this.lines))
			{
				this.lines = new List<string>() { "Credits not found :(" };
			}
		}

		public override void Start(TimeSpan time)
		{
			base.Start(time);

			this.textColors = new Brivizo.HdrColors(new HdrColor(224, 224, 128), new HdrColor(160, 224, 224), new HdrColor(32, 32, 96), new HdrColor(32, 32, 96));
			this.captionColors = new Brivizo.HdrColors(new HdrColor(224, 199, 32), new HdrColor(188, 112, 222), new HdrColor(43, 8, 56), new HdrColor(43, 8, 56));

			// StartScene(0) adds one slot, so the second scene is due at startTime plus
			// timePerScene.
			this.nextScene = this.startTime;
			this.timePerScene = this.scrollTime.Divide((double)this.scenes.Count);

			this.StartScene(0, time);

			// Sizes are given for a 720-pixel-high backbuffer, so at 1080 they grow by 1.5, and
			// text 40 becomes 60.
			var adjust = this.GraphicsDevice.BackbufferHeight / 720.0;
			this.textSize *= adjust;
			this.captionSize *= adjust;

			this.lineHeight = this.Font.Measure("e", this.textSize).Y + (5 * adjust);
			this.captionHeight = this.Font.Measure("e", this.captionSize).Y + (5 * adjust);

			foreach(var line in this.lines)
			{
				// Lines that start with "#" are captions and use the caption height, which must
				// match the heights that Render adds.
				this.totalHeight += line.StartsWith("#") ? this.captionHeight : this.lineHeight;
			}

			this.lineAscent = this.Font.Font.GetFontMetrics(this.textSize).Ascent;
			this.captionAscent = this.Font.Font.GetFontMetrics(this.captionSize).Ascent;

			// Scrolls from just below the screen until the last line has passed the top, over 99%
			// of the scroll time.
			this.textTween = Tween.Generic<double>(v => startY = v, Calc.Lerp).From(this.GraphicsDevice.BackbufferHeight).To(-this.totalHeight).Duration(this.scrollTime.Multiply(0.99)).Start();
		}

		void StartScene(int index, TimeSpan time)
		{
			if (this.currentScene != null)
			{
				this.Game.RemoveScene(this.currentScene, true);
			}

			// The index has passed the last level scene. The commendation walks the player to a
			// fixed tile, plays the victory music, pauses 19s, fades 10s, waits 11s and then sets
			// NextScene.
			if(index >= this.scenes.Count)
			{
				this.currentScene = this.commendation;
				Game.InsertScene(currentScene, time);
				foreach(LD32.Entities.Entity entity in this.currentScene.Entities)
				{
					if (entity is LD32.Entities.Player)
					{
						var bea = (LD32.Entities.Entity)entity;
						bea.Speed = 0.5f;
						bea.IsPlayer = false;
						bea.KeepMoving = false;
						Tween.Pause(3.5).OnFinish(() => bea.MoveTo(17, 14)).Start();
					}
				}
				this.Game.Music.StopAllInstances();
				this.Game.PlayMusic("victory", false);
				Tween.Sequence(Tween.Pause(19.0), Tween.Target(this.currentScene).Duration(10.0).ToColor(Color.Black), Tween.Pause(11.0))
					.OnFinish(t => NextScene = true).Start();
				this.nextScene += this.timePerScene;
				return;
			}

			this.currentScene = scenes[index];
			Game.InsertScene(currentScene, time);

			// The volume of the last level scene starts fading 1.5 seconds before its slot ends.
			if(index == this.scenes.Count-1)
			{
				Tween.Pause(this.timePerScene.TotalSeconds - 1.5)
					.OnFinish(() => this.currentScene.TweenFadeVolume(1.25).Start()).Start();
			}

			Door d = null;
			Player player = null;
			foreach(LD32.Entities.Entity entity in this.currentScene.Entities)
			{
				if (entity is LD32.Entities.Player)
				{
					entity.Color = Brivizo.Color.TransparentBlack;
					player = entity as LD32.Entities.Player;
					continue;
				}
				if (entity is LD32.Entities.Fab)
				{
					Fab fab = (LD32.Entities.Fab)entity;
					// Only fabs whose Hat is 0 to 3 are hidden, and the rest stay visible.
					if(fab.Hat >= 0 && fab.Hat < 4)
						fab.Color = Brivizo.Color.TransparentBlack;
					continue;
				}
				if (entity is LD32.Entities.Door)
				{
					d = entity as LD32.Entities.Door;
				}
			}

			// The player's offset moves it onto the door over 95% of the slot, and a fade to black
			// takes another 4.5%.
			if(d != null && player != null)
			{
				this.sceneTween = Tween.Sequence(
					Tween.Parallel
					(
						Tween.Generic<double>(v => player.OffsetX = v, Calc.Lerp).Duration(this.timePerScene.Multiply(0.95)).From(0).To(d.TileX - player.TileX),
						Tween.Generic<double>(v => player.OffsetY = v, Calc.Lerp).Duration(this.timePerScene.Multiply(0.95)).From(0).To(d.TileY - player.TileY)
					),
					Tween.Target(this.currentScene).ToColor(Color.Black).Duration(this.timePerScene.Multiply(0.045)).Ease(SineEase.Out)
				).Start();
			}

			this.nextScene += this.timePerScene;
		}

		public override void Update(TimeSpan time)
		{
			base.Update(time);
			if(this.skipToCommendation)
			{
				this.nextScene = time;
				this.StartScene(this.scenes.Count, time);
				this.skipToCommendation = false;
			}
			else
			{
				// Each StartScene adds a slot to nextScene, so after a long frame this loop
				// catches up on several scenes. It stops once the commendation is showing.
				while(time >= this.nextScene && this.currentScene != this.commendation)
				{
					this.StartScene(this.scenes.IndexOf(this.currentScene) + 1, time);
				}
			}

			if(this.currentScene != null) {
				this.currentScene.SceneColor *= this.cancelColor;
			}
		}

		public override void Render(SpriteBatch batch, TimeSpan time)
		{
			base.Render(batch, time);

			var y = this.startY;

			foreach(var line in this.lines)
			{
				// Lines outside the screen are skipped but still move y on, so the lines below
				// them stay in place.
				var visible = y >= -this.lineHeight && y <= this.GraphicsDevice.BackbufferHeight;

				if (line.StartsWith("#"))
				{
					if (visible)
					{
						// The "#" marker is stripped, and the text is centred on the width it
						// measures.
						var l = line.Substring(1);
						var d = this.Font.Measure(l, this.captionSize);
						this.Font.Draw(l, this.captionSize, new Vector2((this.GraphicsDevice.BackbufferWidth - d.X) / 2.0, y + this.captionAscent).Floor(),
							this.captionColors[0] * this.textAlpha, this.captionColors[1] * this.textAlpha, true, this.captionColors[2] * this.textAlpha, this.captionColors[3] * this.textAlpha);
					}
					y += this.captionHeight;
					continue;
				}

				if (visible)
				{
					var d = this.Font.Measure(line, this.textSize);
					this.Font.Draw(line, this.textSize, new Vector2((this.GraphicsDevice.BackbufferWidth - d.X) / 2.0, y + this.lineAscent).Floor(),
						this.textColors[0] * this.textAlpha, this.textColors[1] * this.textAlpha, true, this.textColors[2] * this.textAlpha, this.textColors[3] * this.textAlpha);
				}
				y += this.lineHeight;
			}

		}

		public void Move(Direction direction, PressType type, TimeSpan gameTime) { }
		public void MouseDown(TimeSpan gameTime) { }
		public void MouseUp(TimeSpan gameTime) { }
		public void AnyKey(TimeSpan gameTime) { }
		public void Confirm(TimeSpan gameTime) { }
		public bool Cancel(TimeSpan gameTime)
		{
			// Cancel is ignored during the commendation and after the first press.
			if (this.currentScene == this.commendation)
				return false;

			if (skipped == true)
				return false;

			skipped = true;

			if (this.currentScene != null)
			{
				this.currentScene.TweenFadeVolume(1.25).Start();
				// The text alpha and cancelColor fade over 1 second, and the extra 1.5 second
				// pause delays the finish callback until the fade is over.
				Tween.Parallel(
					Tween.Generic<double>(v => textAlpha = v, Calc.Lerp).Duration(1).From(1).To(0),
					Tween.Generic<Brivizo.Color>(v => cancelColor = v, (c1, c2, a) => Brivizo.Color.Lerp(c1, c2, a, false)).Duration(1).From(Brivizo.Color.White).To(Brivizo.Color.Black).Ease(SineEase.Out),
					Tween.Pause(1.5)
				)
				.OnFinish(t =>
				{
					if (this.textTween != null)
					this.textTween.Cancel();
					if (this.sceneTween != null)
					this.sceneTween.Cancel();
					this.cancelColor = Brivizo.Color.White;
					// This leaves the text fully above the screen, where the scroll tween would
					// have ended.
					this.startY = -this.totalHeight;
					this.skipToCommendation = true;
				}).Start();
			}
			else
			{
				skipToCommendation = true;
			}
			return false;
		}
		public void Help(TimeSpan gameTime) { }
	}
}
