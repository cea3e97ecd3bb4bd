/*
 * Builds a fixed end-of-game menu once, in the constructor: text rows, one option that opens an
 * external page and one that continues to the credits. Accept, OpenUrl and Navigate are forwarded
 * to the MenuStack only while it reports an open menu. Cancel skips the menu and goes straight to
 * the credits. Next changes to the Credits mode at most once, guarded by finished.
 */
using Brivizo;
using System;

namespace SuperBernieWorld
{
	public class EndScreen : Mode
	{
		MenuStack menu;

		bool finished;

		public EndScreen(Container parent)
			: base(parent)
		{
			Console.WriteLine("Creating 'EndScreen' mode");

			menu = new MenuStack();

			var endMenu = new Menu(new MenuOption[] {})
			{
				CanClose = false
			};

			var peltenoTailsUrl = "https://studio.example/sequel/";

			// Rows are spaced 16 pixels apart in three blocks. The first block sits at 40, 56 and
			// 72, the second at 112 and 128, and the two selectable options at 168 and 184.
			var y = 40;

			endMenu.Add(new MenuOption("Congratulations!", new Point(SCREENWIDTH / 2, y), HAlign.Center, null, null, null, true));
			endMenu.Add(new MenuOption("You've helped Bernie defeat the GOP and", new Point(SCREENWIDTH / 2, y + 16), HAlign.Center, null, null, null, true));
			endMenu.Add(new MenuOption("win the Presidency in Super Bernie World!", new Point(SCREENWIDTH / 2, y + 32), HAlign.Center, null, null, null, true));

			y = 112;

			endMenu.Add(new MenuOption("If you enjoyed this game, make sure to", new Point(SCREENWIDTH / 2, y), HAlign.Center, null, null, null, true));
			endMenu.Add(new MenuOption("check out the follow up: Pelteno Tails!", new Point(SCREENWIDTH / 2, y + 16), HAlign.Center, null, null, null, true));

			y = 168;

			endMenu.Add(new MenuOption("Go to Pelteno Tails", SCREENWIDTH / 2, y, HAlign.Center, null, null, null, true,
				onUrl: (InputDevice device) =>
				{
					// The device that pressed the button is passed through from OpenUrl to the
					// menu and then to Parent.
					Parent.TryOpenUrl(peltenoTailsUrl, device);
				}));
			endMenu.Add(new MenuOption("Continue to Credits", SCREENWIDTH / 2, y + 16, HAlign.Center, () => Next(), null, null, true));

			menu.Open(endMenu);
		}

		public override void Start()
		{
			Console.WriteLine("Starting 'EndScreen' mode");
		}

		void Next()
		{
			if (!finished)
			{
				Parent.ChangeMode(new Credits(Parent, true));
				finished = true;
			}
		}

		public override void Accept(bool primaryButton)
		{
			if (menu.InMenu())
			{
				menu.Accept();
			}
		}
		
		public override void OpenUrl(InputDevice device)
		{
			if (menu.InMenu())
			{
				menu.OpenUrl(device);
			}
		}

		public override void AltButton(bool held)
		{
		}

		public override void Cancel(bool primaryButton)
		{
			// Cancel does not go through the menu. It jumps to the credits even while the menu is
			// open.
			Next();
		}

		public override void MainButton(bool held)
		{
		}

		public override void Move(InputDirection dir)
		{
		}

		public override void Navigate(InputDirection dir)
		{
			if (menu.InMenu())
			{
				menu.Move(dir);
			}
		}

		public override void Update()
		{
		}

		public override void Render(SpriteBatch batch)
		{
			Parent.GraphicsDevice.Clear();

			menu.Render(batch);
		}
	}
}
