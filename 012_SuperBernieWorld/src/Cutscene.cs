using Coroutines;
using Brivizo;
using System;
using System.Collections.Generic;

namespace SuperBernieWorld
{
	public class Cutscene : Mode
	{
		Dialogue[] dialogue;

		Mode nextMode;

		int lineIndex;
		Dialogue current;
		int visLen;
		bool skip;

		bool canceled;
		bool finished;

		Coroutine<int> co;

		/// <summary>
		/// Loads the first line at once, so co already exists when Start or Render runs. An empty
		/// dialogue array switches straight to nextMode.
		/// </summary>
		public Cutscene(Container parent, Mode nextMode, params Dialogue[] dialogue)
			: base(parent)
		{
			Console.WriteLine("Creating 'Cutscene' mode");
			this.dialogue = dialogue;
			this.nextMode = nextMode;
			lineIndex = -1;
			Next();
		}

		public override void AltButton(bool held)
		{
		}

		public override void MainButton(bool held)
		{
		}

		public override void Move(InputDirection dir)
		{
		}

		public override void Accept(bool primaryButton)
		{
			Skip();
		}

		public override void OpenUrl(InputDevice device)
		{
		}

		/// <summary>
		/// The primary cancel button advances like accept; the other cancel button ends the whole
		/// scene.
		/// </summary>
		public override void Cancel(bool primaryButton)
		{
			if (primaryButton)
			{
				Skip();
			}
			else
			{
				Finish();
			}
		}

		public override void Navigate(InputDirection dir)
		{
			Skip();
		}

		void Skip()
		{
			skip = true;
		}

		void Next()
		{
			lineIndex++;
			if (lineIndex >= dialogue.Length)
			{
				if (!finished)
				{
					Parent.ChangeMode(nextMode);
					finished = true;
				}
			}
			else
			{
				co = Coroutine.Create(ShowDialogue(dialogue[lineIndex]));
			}
		}

		public override void Start()
		{
			Console.WriteLine("Starting 'Cutscene' mode");
			co.Resume();
		}

		void Finish()
		{
			// Setting canceled turns off the transition, so ending the scene this way cuts
			// straight to the next mode.
			canceled = true;
			Parent.ChangeMode(nextMode);
		}

		public override void Update()
		{
			co.Resume();

			if (co.Status == CoStatus.Dead)
			{
				Next();
			}
		}

		IEnumerable<int> ShowDialogue(Dialogue dialogue)
		{
			current = dialogue;

			TimeSpan accumulator = TimeSpan.Zero;
			TimeSpan textSpeed = TimeSpan.FromSeconds(1.0 / 30.0);

			visLen = 0;
			skip = false;
			while (visLen < current.Text.Length)
			{
				var sfx = false;
				accumulator += Time.RealElapsed;
				while (accumulator >= textSpeed)
				{
					visLen++;
					accumulator -= textSpeed;
					if (!sfx && (visLen % 3) == 0)
					{
						Audio.PlaySound(AssetType.SfxChat, 1, dialogue.Portrait == AssetType.PortraitBernie ? 1 : 0.75);
						sfx = true;
					}
				}
				// Skip fills in the rest of the text at once. The flag is then cleared so the same
				// press does not also close the line.
				if (skip) break;
				yield return 1;
			}
			visLen = current.Text.Length;
			skip = false;
			// The line stays on screen until another press. Then the coroutine dies and Update
			// moves to the next line.
			while (!skip)
			{
				yield return 1;
			}
		}

		public override void Render(SpriteBatch batch)
		{
			Parent.GraphicsDevice.Clear();

			batch.Begin(BatchSortMode.Deferred, TextureFilter.Point, TextureWrap.Clamp, null);

			var portrait = Assets.Get<Texture>(current.Portrait);
			batch.Draw(portrait,
				new Vector2((SCREENWIDTH - portrait.Width) / 2, (160 - portrait.Height) / 2).Floor(),
				Color.White, SpriteEffects.None, 0f);

			batch.End();

			Core.MainFont.DrawInto(current.Text,
				Rectangle.FromLTRB(16, 160, SCREENWIDTH - 16, SCREENHEIGHT - 32),
				Color.White, HAlign.Center, VAlign.Center, 1, false, 0, visLen, true, true);
		}

		public override bool DoTransition { get { return !canceled; } }
	}

	public struct Dialogue
	{
		public readonly AssetType Portrait;
		public readonly string Text;

		public Dialogue(AssetType portrait, string text)
		{
			Portrait = portrait;
			Text = text;
		}
	}
}
