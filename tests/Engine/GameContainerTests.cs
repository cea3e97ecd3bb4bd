/*
 * Runs a GameContainer that logs each callback. It checks that Run calls Init, BindKeys and
 * LoadContent once, then Update and Render in pairs until Close or an SDL quit event ends the
 * loop, then Exit. It also checks that a resolution set before Run reaches the handlers and Width.
 */
using System;
using System.Collections.Generic;
using SDL2;
using Xunit;

namespace Brivizo.Tests.Engine
{
	[Collection("Window")]
	public class GameContainerTests
	{
		class CountingGame : GameContainer
		{
			public readonly List<string> Calls = new List<string>();
			public TimeSpan LastGameTime;
			public int QuitAt;

			public CountingGame() : base("main", 96, 48) { }

			public override void Init() { Calls.Add("Init"); }
			public override void BindKeys() { Calls.Add("BindKeys"); }
			public override void LoadContent() { Calls.Add("LoadContent"); }

			public override void Update(TimeSpan gameTime, TimeSpan elapsed)
			{
				Assert.True(elapsed >= TimeSpan.Zero && gameTime >= LastGameTime);
				LastGameTime = gameTime;
				Calls.Add("Update");
			}

			public override void Render(TimeSpan gameTime, TimeSpan elapsed)
			{
				Assert.Same(GraphicsDevice, GraphicsDevice.Current);
				Assert.Equal(new Rectangle(0, 0, Width, Height), GraphicsDevice.Viewport);
				GraphicsDevice.Clear(Color.Black);
				Calls.Add("Render");
				// After three Update and Render pairs the log holds 3 + 6 = 9 entries, so the
				// first game closes after its third Render.
				if (Calls.Count == 9)
					Close();
				// With QuitAt = 7 the quit event is pushed after the second Render, so the second
				// run ends one frame earlier.
				if (QuitAt == Calls.Count)
				{
					var quit = new SDL.SDL_Event { type = SDL.SDL_EventType.SDL_QUIT };
					SDL.SDL_PushEvent(ref quit);
				}
			}

			public override void Exit() { Calls.Add("Exit"); }
		}

		[Fact]
		public void RunDrivesTheGameUntilClose()
		{
			BrivizoFramework.Init(() =>
			{
				using (var game = new CountingGame())
				{
					game.Run();
					Assert.Equal(new[] { "Init", "BindKeys", "LoadContent", "Update", "Render", "Update", "Render", "Update", "Render", "Exit" }, game.Calls);
					// Run leaves no graphics device current when it returns.
					Assert.Null(GraphicsDevice.Current);
					Assert.Equal(96, game.Width);
				}
				// Closing the window ends the frames; a new size reaches the viewport and the handlers.
				using (var game = new CountingGame { QuitAt = 7 })
				{
					var sizes = new List<string>();
					game.OnResolutionChanged += (c, w, h) => sizes.Add(w + "x" + h);
					game.SetResolution(ScreenState.Windowed, 80, 40);
					game.Run();
					Assert.Equal(new[] { "Init", "BindKeys", "LoadContent", "Update", "Render", "Update", "Render", "Exit" }, game.Calls);
					Assert.Equal(new[] { "80x40" }, sizes);
					Assert.Equal(80, game.Width);
				}
				Clipboard.SetText("Brivizo ✓", false);
				Assert.Equal("Brivizo ✓", Clipboard.Text);
			});
		}
	}
}
