/*
 * Shows the world-level number and map name, then switches to the mode it was given. The switch
 * happens after 2.5 s of real time or on Accept, Cancel or Navigate. Finish guards against
 * changing mode twice. DoTransition returns false.
 */
using Brivizo;
using System;

namespace SuperBernieWorld
{
	public class PreLevel : Mode
	{
		int world;
		int level;
		string name;
		TimeSpan startTime;

		Mode nextMode;

		bool finished;

		public PreLevel(Container parent, Mode nextMode, int world, int level)
			: base(parent)
		{
			Console.WriteLine("Creating 'PreLevel' mode");

			this.nextMode = nextMode;
			this.world = world;
			this.level = level;

			// The index assumes three levels per world and wraps with the modulo. World 2, level 3
			// gives (1 × 3 + 2) = index 5.
			name = Assets.MapNames[((world - 1) * 3 + (level - 1)) % Assets.MapNames.Count];
		}

		public override void Start()
		{
			Console.WriteLine("Starting 'PreLevel' mode");

			Console.WriteLine($"World {world}, level {level}");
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
			Finish();
		}

		public override void OpenUrl(InputDevice device)
		{
		}

		public override void Cancel(bool primaryButton)
		{
			Finish();
		}

		public override void Navigate(InputDirection dir)
		{
			Finish();
		}

		void Finish()
		{
			if (!finished)
			{
				Parent.ChangeMode(nextMode);
				finished = true;
			}
		}

		public override void Update()
		{
			// The timer starts on the first Update, not in Start. TimeSpan.Zero marks it as not
			// yet started.
			if (startTime == TimeSpan.Zero)
			{
				startTime = Time.Real;
			}

			if (Time.Real - startTime >= TimeSpan.FromSeconds(2.5))
			{
				Finish();
			}
		}

		public override void Render(SpriteBatch batch)
		{
			Parent.GraphicsDevice.Clear();

			var font = Core.MainFont;
			var toDraw = $"World {world}-{level}: {name}\r\nStart!";
			
			font.DrawInto(toDraw,
				new Rectangle(0, 0, SCREENWIDTH, SCREENHEIGHT),
				Color.White, HAlign.Center, VAlign.Center, 1, false, 0, -1, true, true);
		}

		public override bool DoTransition { get { return false; } }
	}
}
