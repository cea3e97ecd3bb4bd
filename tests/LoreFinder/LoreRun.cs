using System;
using System.Collections.Generic;
using System.IO;
using Brivizo.Tests.Engine;
using LoreFinder;
using LoreFinder.Entities;
using SDL2;

namespace Brivizo.Tests.LoreFinderGame
{
	/// <summary>
	/// The game's container in a window of the scene's size, with its content from the program's
	/// output folder. Frames take 1/60 s of game time each; once the scene has started, the script
	/// runs after each frame is drawn: each number it yields is the frames to wait, its keys go
	/// through the window's input, and it ends the run when it ends.
	/// </summary>
	class LoreRun : Container
	{
		public static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(LoreRun).Assembly.Location),
			"..", "..", "..", "006_LoreFinder", "bin", "Debug"));

		static readonly TimeSpan Frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

		readonly Func<LoreRun, IEnumerable<int>> script;
		IEnumerator<int> steps;
		int frames, wait;

		LoreRun(Func<LoreRun, IEnumerable<int>> script) : base("main", 416, 240)
		{
			this.script = script;
			// Frames as fast as they are drawn.
			VSync = false;
		}

		public static void Run(Func<LoreRun, IEnumerable<int>> script)
		{
			using (var run = new LoreRun(script))
				run.Run();
		}

		public GameScene Game
		{
			get { return Core.Player == null ? null : Core.Player.Game; }
		}

		public Entity Player
		{
			get { return Core.PlayerEntity; }
		}

		/// <summary>
		/// The player of an earlier run is forgotten.
		/// </summary>
		public override void Init()
		{
			base.Init();
			Core.Player = null;
			Content = new ContentManager(GraphicsDevice, Path.Combine(ProgramFolder, "Content"));
		}

		public override void Update(TimeSpan gameTime, TimeSpan elapsed)
		{
			base.Update(TimeSpan.FromTicks(Frame.Ticks * frames++), Frame);
		}

		public override void Render(TimeSpan gameTime, TimeSpan elapsed)
		{
			base.Render(gameTime, elapsed);
			if (Game == null || !Game.Started || wait-- > 0)
				return;
			if (steps == null)
				steps = script(this).GetEnumerator();
			if (steps.MoveNext())
				wait = steps.Current - 1;
			else
				Close();
		}

		/// <summary>
		/// Presses or releases a key, as the window would hand it over.
		/// </summary>
		public void Key(SDL.SDL_Keycode key, bool down)
		{
			var e = InputTests.KeyEvent(down, key, SDL.SDL_Scancode.SDL_SCANCODE_UNKNOWN);
			Input.HandleEvent(ref e);
		}

		/// <summary>
		/// Holds the key until the condition holds, for at most the given frames.
		/// </summary>
		public IEnumerable<int> Hold(SDL.SDL_Keycode key, Func<bool> until, int frames = 600)
		{
			Key(key, true);
			for (int i = 0; i < frames && !until(); i++)
				yield return 1;
			Key(key, false);
			yield return 1;
		}

		/// <summary>
		/// Walks with the key held until the condition holds, for at most the given frames; where a
		/// step is blocked, jumps.
		/// </summary>
		public IEnumerable<int> Walk(SDL.SDL_Keycode key, Func<bool> until, int frames = 1200)
		{
			Key(key, true);
			double x = double.NaN;
			for (int i = 0; i < frames && !until(); i++)
			{
				bool blocked = Player.X == x && Player.OnGround;
				x = Player.X;
				if (blocked)
					Key(SDL.SDL_Keycode.SDLK_UP, true);
				yield return 1;
				if (blocked)
					Key(SDL.SDL_Keycode.SDLK_UP, false);
			}
			Key(key, false);
			yield return 1;
		}

		/// <summary>
		/// The colour of a pixel of the window, counted from its top left.
		/// </summary>
		public Color Pixel(int x, int y)
		{
			var pixel = new byte[4];
			OpenGL.WebGL.GL.ReadPixels(x, Height - 1 - y, 1, 1, OpenGL.WebGL.GL.RGBA, OpenGL.WebGL.GL.UNSIGNED_BYTE, pixel);
			return new Color(pixel[0], pixel[1], pixel[2], pixel[3]);
		}
	}
}
