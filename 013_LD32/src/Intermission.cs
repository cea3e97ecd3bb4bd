/*
 * Shows a story screen: the named story's lines are measured and shrunk to fit, then revealed one
 * at a time over a backdrop, with a walking sprite and an optional fade in and fade out. Start
 * loads the backdrop and builds the lines. Render moves the reveal forward each frame as well as
 * drawing. Any key press goes through Continue, which first reveals every line and on the next
 * press ends the scene. SceneColor and bgColor are multiplied into every draw, so tweening either
 * one fades the whole screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using Brivizo.Easing;
using Brivizo.Tweening;
using LD32.Entities;

namespace LD32
{
	[DefaultMemberReflectability]
	public class Intermission : Scene, ISceneInput
	{
		public const double FadeSeconds = 0.3;

		List<string> story;
		List<StoryLine> lines;
		int index;
		double scale;
		Texture backdrop;
		double textSize;
		double linePadding;
		double rectPadding;
		HdrColors textColors;
		double verticalSize;
		double maxWidth;
		bool scrollDone;
		bool fadeOut;
		Entity bea;
		double beaY;
		Color bgColor = Color.White;
		bool finished;
		bool showBea = true;
		bool isLeadIn;
		double fadeSeconds;

		public bool ShowBea { get { return showBea; } set { showBea = value; } }
		

		public Intermission(string name, Game game, bool fadeIn, bool fadeOut, bool isLeadIn)
			: base(game, 1)
		{
			this.isLeadIn = isLeadIn;
			// Lead-in scenes fade over 3 seconds; all others use FadeSeconds, 0.3.
			this.fadeSeconds = this.isLeadIn ? 3 : FadeSeconds;
			// A missing story shows as a single placeholder line instead of failing.
			if (!Story.Text.TryGetValue(name, out story))
				story = new List<string> { "Story for " + name + " not found" };
            if (fadeIn)
			{
				// Starting at transparent black also makes startLine delay the first line by
				// fadeSeconds, because it checks for this color.
				this.SceneColor = Color.TransparentBlack;
				var fade = Tween.Target(this, null)
					.Duration(fadeSeconds)
					.Ease(this.isLeadIn ? SineEase.In : SineEase.Out)
					.ToColor(Color.White);
				// Lead-in waits half a second before its slower, ease-in fade.
				if (this.isLeadIn)
					Tween.Sequence(Tween.Pause(0.5), fade).Start();
				else
					fade.Start();
			}
				
			this.fadeOut = fadeOut;
			if (isLeadIn)
				bea = new Dummy(null, 4, new IncrementalID(0), 0, 0);
			else
				bea = new Player(null, new IncrementalID(0), 0, 0);
			bea.SwitchAnimation("walk");
			bea.Facing = Direction.DirRight;
		}

		public void MouseDown(TimeSpan time)
		{

		}
		public void MouseUp(TimeSpan time)
		{
			
		}
		public void Confirm(TimeSpan time)
		{
		}

		public bool Cancel(TimeSpan time) 
		{
			return false;
		}
		
		public void Help(TimeSpan time)
		{
			
		}

        public void AnyKey(TimeSpan time)
        {
            Continue();
        }

		public void Move(Direction direction, PressType type, TimeSpan time)
		{

		}

		/// <summary>
		/// The first call ends the reveal early. The second sets finished, so any later call does
		/// nothing, and then either sets NextScene at once or starts the fade-out.
		/// </summary>
		void Continue()
		{
			if (finished)
				return;

			if (!scrollDone)
			{
				// Moving index past the end stops Render from advancing any line.
				index = lines.Count;
				for (int i = 0; i < lines.Count; i++)
					lines[i].Opacity = 1;
				scrollDone = true;
			}
			else
			{
				finished = true;
				if (!fadeOut)
					NextScene = true;
				else
				{
					// The tween drives volume to 0, so the volume is saved here; the finish
					// handler stops the music and puts the saved volume back.
					var curVolume = Game.Music.Volume;
					bea.Facing = Direction.DirDown;
					// Two tracks run together. In the first, bgColor fades out (0.33 s, or
					// fadeSeconds in lead-in); then scene color (0.9 s, or fadeSeconds) and music
					// volume (0.9 s) fade together. In the second, the sprite, now facing down,
					// moves over 1.2 s from beaY to 8 scaled pixels below screen center, or stays
					// put in lead-in.
					Tween.Parallel(
						Tween.Sequence(Tween.Generic<Color>(c => bgColor = c, (c1, c2, a) => Color.Lerp(c1, c2, a, false)).Duration(isLeadIn ? fadeSeconds : 0.33).From(Color.White).To(Color.TransparentBlack), Tween.Parallel(Tween.Target(this, null).Duration(isLeadIn ? fadeSeconds : FadeSeconds * 3).Ease(SineEase.Out).ToColor(Color.TransparentBlack),
						Tween.Generic<double>(v => Game.Music.Volume = v, Calc.Lerp).From(Game.Music.Volume).To(0).Duration(FadeSeconds * 3))),
						Tween.Generic<double>(v => beaY = v, Calc.Lerp).Duration(1.2).From(beaY).To(isLeadIn ? beaY : (GraphicsDevice.BackbufferHeight / 2 + 8 * Game.GetScale()))).OnFinish(t =>
					{
						Game.Music.StopAllInstances();
						Game.Music.Volume = curVolume;
						NextScene = true;
					}).Start();
				}
			}

		}

		public override void Start(TimeSpan time)
		{
			base.Start(time);
			index = 0;
			backdrop = Content.LoadTexture("backdrop.png");
			textSize = 30;
			linePadding = 5;
			rectPadding = 48;
			// Sizes are set for a 720-pixel-high screen: at 1080 the scale is 1.5, so text starts
			// at 45.
			scale = GraphicsDevice.BackbufferHeight / 720.0;
			// This must run before startLine, because it builds the lines list.
			ScaleText(scale);
            if (lines.Count > 0)
			    startLine(0, time);
			beaY = GraphicsDevice.BackbufferHeight / 4;
			// Animation time runs at two thirds of scene time, matching Update.
			bea.AnimStart = time.Multiply(2).Divide(3);
		}

		/// <summary>
		/// Multiplies the current sizes by scale and re-measures every line, so repeated calls
		/// compound. If the widest line is over 90% of screen width, or the block is over its
		/// height limit, it calls itself with the ratio times 0.99. The height limit is half the
		/// screen with the sprite shown, 90% otherwise. Example: a widest line of 1200 on a 1280
		/// screen gives a limit of 1152 and a factor of 0.9504.
		/// </summary>
		void ScaleText(double scale)
		{
			textSize *= scale;
			linePadding *= scale;
			rectPadding *= scale;

			textColors = new HdrColors(
				new HdrColor(224, 224, 128, 255),
				new HdrColor(160, 224, 224, 255),
				new HdrColor(32, 32, 96, 255),
				new HdrColor(32, 32, 96, 255));

			verticalSize = 0;
			maxWidth = 0;
			// Lines are rebuilt from scratch at opacity 0.
			lines = new List<StoryLine>();
			for (int i = 0; i < story.Count; i++)
			{
				StoryLine line = new StoryLine();
				line.Text = story[i];
				line.Size = Font.Measure(line.Text, textSize);
				verticalSize += line.Size.Y + linePadding;
				maxWidth = Calc.Max(maxWidth, line.Size.X);
				line.Opacity = 0;
				lines.Add(line);
			}

			if (maxWidth > (GraphicsDevice.BackbufferWidth * 0.9))
				ScaleText(((GraphicsDevice.BackbufferWidth * 0.9) / maxWidth) * 0.99);

			double targetHeight = ShowBea ? GraphicsDevice.BackbufferHeight * 0.5 : GraphicsDevice.BackbufferHeight * 0.9;
			if (verticalSize > targetHeight)
				ScaleText(targetHeight / verticalSize * 0.99);
		}

		void startLine(int index, TimeSpan time)
		{
			// Each line fades in over one second from its StartTime.
			lines[index].StartTime = time + TimeSpan.FromSeconds(SceneColor == Color.TransparentBlack ? fadeSeconds : 0);
			lines[index].Duration = 1;
		}

		public override void Update(TimeSpan time)
		{
			base.Update(time);

			// Scene time slowed to two thirds drives the walk animation.
			bea.Time = time.Multiply(2).Divide(3);
			bea.Update();
		}

		void DrawBea(SpriteBatch batch)
		{
			var texture = bea.Texture;
			if (texture == null)
				return;

			batch.Begin();
			// The sprite is centered horizontally at game scale, with its top 28 scaled pixels
			// above beaY.
			var dest = new RectangleF((PointF)new Vector2(((GraphicsDevice.BackbufferWidth - (texture.Width * Game.GetScale())) / 2.0), beaY - 28 * Game.GetScale()).Floor(), new SizeF((texture.Width * Game.GetScale()), (texture.Height * Game.GetScale())));
			batch.Draw(texture, dest, bea.Color, SpriteEffects.None, 0);
			batch.End();
		}
		
		public override void Render(SpriteBatch batch, TimeSpan time)
		{
			base.Render(batch, time);

			// The reveal advances here rather than in Update. The current line's opacity is
			// elapsed time over Duration, clamped to 0..1, so it stays 0 before StartTime. When it
			// reaches 1, the next line starts at this frame's time.
			if (index < lines.Count)
			{
				var line = lines[index];
				line.Opacity = Calc.Clamp(
					Calc.Lerp(0, 1, (time - line.StartTime).TotalSeconds / line.Duration),
					0, 1);
				if (line.Opacity >= 1)
				{
					index++;
					if (index < lines.Count)
						startLine(index, time);
					else
						scrollDone = true;
				}
			}

			int width = GraphicsDevice.BackbufferWidth;
			int height = GraphicsDevice.BackbufferHeight;

			double y = (height - verticalSize) / 2;

			batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.ClampToEdge);
			batch.Draw(
				backdrop,
				new RectangleF(0, 0, width, height),
				(isLeadIn ? (Color.DarkRed.Mix(Color.White, 0.5) * (Color)SceneColor) : (Color)SceneColor) * bgColor);
			batch.End();

			if (ShowBea)
				DrawBea(batch);

			batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.ClampToEdge);

			// The panel spans the widest line plus three paddings, is centered, and reaches half a
			// padding above and below the text block.
			batch.DrawRectangle(
				new RectangleF((width - (maxWidth + rectPadding * 3)) / 2, y - rectPadding / 2, maxWidth + rectPadding * 3, verticalSize + rectPadding), 
				((Color)(new Color(32, 32, 96).Mix(Color.Black, 0.33) * 0.5) * (Color)SceneColor) * bgColor);

			batch.End();

			// Lines up to index are drawn. The Min keeps a finished reveal inside the list, and
			// the loop does not run when there are no lines.
			for (int i = 0; i <= Calc.Min(index, lines.Count - 1); i++)
			{
				StoryLine line = lines[i];
				double x = (width - line.Size.X) / 2;
				if (line.Opacity >= 1)
					Font.Draw(line.Text, textSize, (new Vector2(x, y + line.Size.Y
						- linePadding / 2)).Floor(), textColors[0] * (Color)SceneColor * bgColor, textColors[1] * (Color)SceneColor * bgColor, true, textColors[2] * (Color)SceneColor * bgColor, textColors[3] * (Color)SceneColor * bgColor);
				else
				{
					// A partly revealed line has all four of its colors scaled by its opacity.
					Font.Draw(line.Text, textSize, (new Vector2(x, y + line.Size.Y - linePadding / 2))
						.Floor(), HdrColor.Multiply(textColors[0], line.Opacity) * (Color)SceneColor * bgColor,
						HdrColor.Multiply(textColors[1], line.Opacity) * (Color)SceneColor * bgColor, true, 
						HdrColor.Multiply(textColors[2], line.Opacity) * (Color)SceneColor * bgColor, 
						HdrColor.Multiply(textColors[3], line.Opacity) * (Color)SceneColor * bgColor);
				}

				y += line.Size.Y + linePadding;
			}
		}
	}
}
