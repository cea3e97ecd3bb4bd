using System;
using System.Collections.Generic;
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
				Assert.Equal(new Rectangle(0, 0, 96, 48), GraphicsDevice.Viewport);
				GraphicsDevice.Clear(Color.Black);
				Calls.Add("Render");
				if (Calls.Count == 9)
					Close();
			}

			public override void Exit() { Calls.Add("Exit"); }
		}

		[Fact]
		public void RunDrivesTheGameUntilClose()
		{
			using (var game = new CountingGame())
			{
				game.Run();
				Assert.Equal(new[] { "Init", "BindKeys", "LoadContent", "Update", "Render", "Update", "Render", "Update", "Render", "Exit" }, game.Calls);
				Assert.Null(GraphicsDevice.Current);
				Assert.Equal(96, game.Width);
			}
		}
	}
}
