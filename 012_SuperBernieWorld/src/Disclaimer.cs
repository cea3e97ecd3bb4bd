/*
 * Shows a full-screen notice and leaves for the title screen on the first input. Every input
 * handler except OpenUrl calls Next. Next starts the title screen at most once, guarded by the
 * finished flag. Update does nothing, so the screen stays up until the player presses something.
 */
using Brivizo;
using System;

namespace SuperBernieWorld
{
	public class Disclaimer : Mode
	{
		bool finished;

		public Disclaimer(Container parent)
			: base(parent)
		{
			Console.WriteLine("Creating 'Disclaimer' mode");
		}

		public override void Start()
		{
			Console.WriteLine("Starting 'Disclaimer' mode");
		}

		void Next()
		{
			// Several inputs can arrive before the mode change takes effect, and without this
			// guard each one would start the title screen again.
			if (!finished)
			{
				Parent.StartTitle();
				finished = true;
			}
		}

		public override void Accept(bool primaryButton)
		{
			Next();
		}

		public override void OpenUrl(InputDevice device)
		{
		}

		public override void AltButton(bool held)
		{
			Next();
		}

		public override void Cancel(bool primaryButton)
		{
			Next();
		}

		public override void MainButton(bool held)
		{
			Next();
		}

		public override void Move(InputDirection dir)
		{
			Next();
		}

		public override void Navigate(InputDirection dir)
		{
			Next();
		}
		
		public override void Update()
		{
		}

		public override void Render(SpriteBatch batch)
		{
			Parent.GraphicsDevice.Clear();

			var disclaimer = "This game is designed\r\nto get out the vote!\r\n\r\nNewsworthy persons are portrayed and their actual statements are provided to help educate voters and inspire political action.\r\n\r\nAfter you enjoy this game, please support the candidate of your choice in the real world.\r\n\r\nVOTE!";

			// The text is wrapped inside a rectangle inset 32 pixels from every screen edge and
			// centred both ways.
			Core.MainFont.DrawInto(disclaimer,
				Rectangle.FromLTRB(32, 32, SCREENWIDTH - 32, SCREENHEIGHT - 32),
				Color.White, HAlign.Center, VAlign.Center, 1, false, 0, -1, true, true);
		}
	}
}
