using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Brivizo.Tests.Common;
using Brivizo.Tests.Engine;
using SDL2;
using SuperBernieWorld;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;
using Xunit;

namespace Brivizo.Tests.SuperBernieWorldGame
{
	/// <summary>
	/// The game as its program runs it, from its output folder's content, with keys pushed to SDL's
	/// event queue; each test scripts what happens from frame to frame.
	/// </summary>
	[Collection("Window")]
	public class SuperBernieWorldTests
	{
		static readonly string TestFolder = Path.GetDirectoryName(typeof(SuperBernieWorldTests).Assembly.Location);
		static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(TestFolder, "..", "..", "..", "012_SuperBernieWorld", "bin", Path.GetFileName(TestFolder)));

		/// <summary>
		/// The volume is stored under the tests' configuration home.
		/// </summary>
		static SuperBernieWorldTests()
		{
			Assert.NotNull(StorageTests.Folder);
		}

		static T Field<T>(object o, string name)
		{
			var type = o.GetType();
			while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
				type = type.BaseType;
			return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// The container, stepping a script once a frame after its own Update. The script yields
		/// null to wait a frame, or a sequence of steps to run first; the run closes when it ends,
		/// and fails after two minutes.
		/// </summary>
		class Run : SuperBernieWorld.Container
		{
			readonly Func<Run, IEnumerable<object>> script;
			readonly Stack<IEnumerator<object>> steps = new Stack<IEnumerator<object>>();
			readonly Stopwatch clock = Stopwatch.StartNew();
			Exception error;

			Run(Func<Run, IEnumerable<object>> script) : base("main", 256, 240, new List<string>())
			{
				this.script = script;
			}

			public static void Play(Func<Run, IEnumerable<object>> script)
			{
				var run = new Run(script);
				try
				{
					using (run)
						run.Run();
				}
				finally
				{
					// Freed by Exit, which a run that throws doesn't reach.
					SpeedrunHelper.Free();
				}
				if (run.error != null)
					throw new Exception("The script failed", run.error);
			}

			public override void Init()
			{
				base.Init();
				Content = new ContentManager(GraphicsDevice, Path.Combine(ProgramFolder, "Content"));
			}

			public override void Update(TimeSpan gameTime, TimeSpan elapsed)
			{
				base.Update(gameTime, elapsed);
				try
				{
					if (Mode == null)
						return;
					if (clock.Elapsed > TimeSpan.FromMinutes(2))
						throw new TimeoutException("The script did not end in two minutes");
					if (steps.Count == 0)
						steps.Push(script(this).GetEnumerator());
					while (steps.Count > 0)
					{
						if (!steps.Peek().MoveNext())
							steps.Pop();
						else if (steps.Peek().Current is IEnumerable<object> more)
							steps.Push(more.GetEnumerator());
						else
							return;
					}
					Close();
				}
				catch (Exception ex)
				{
					error = ex;
					Close();
				}
			}

			public Mode Mode
			{
				get { return Field<Mode>(this, "mode"); }
			}

			/// <summary>
			/// Frames until the condition holds and no fade runs.
			/// </summary>
			public IEnumerable<object> Until(Func<bool> condition)
			{
				while (!condition() || Transitioning)
					yield return null;
			}

			public IEnumerable<object> UntilMode<T>() where T : Mode
			{
				return Until(() => Mode is T);
			}

			public IEnumerable<object> Wait(double seconds)
			{
				var end = clock.Elapsed + TimeSpan.FromSeconds(seconds);
				while (clock.Elapsed < end)
					yield return null;
			}

			public void Key(SDL.SDL_Keycode key, bool down)
			{
				var e = InputTests.KeyEvent(down, key, 0);
				SDL.SDL_PushEvent(ref e);
			}

			/// <summary>
			/// A key pressed, held for two frames and let go.
			/// </summary>
			public IEnumerable<object> Tap(SDL.SDL_Keycode key)
			{
				Key(key, true);
				yield return null;
				yield return null;
				Key(key, false);
				yield return null;
				yield return null;
			}

			/// <summary>
			/// From the disclaimer to the title, by a key.
			/// </summary>
			public IEnumerable<object> ToTitle()
			{
				yield return Tap(SDL.SDL_Keycode.SDLK_z);
				yield return UntilMode<Titlescreen>();
			}

			/// <summary>
			/// Straight to the level of that index, without its cutscene and card.
			/// </summary>
			public IEnumerable<object> ToLevel(int mapIndex)
			{
				ChangeMode(new Game(this, mapIndex));
				return UntilMode<Game>();
			}

			public Bernie Player { get { return Field<Bernie>(Mode, "player"); } }
			public MapInstance Map { get { return Field<MapInstance>(Mode, "map"); } }
			public int MapIndex { get { return Field<int>(Mode, "mapIndex"); } }
			public MenuStack Menu { get { return Field<MenuStack>(Mode, "menu"); } }
		}

		const SDL.SDL_Keycode Right = SDL.SDL_Keycode.SDLK_RIGHT, Left = SDL.SDL_Keycode.SDLK_LEFT, Down = SDL.SDL_Keycode.SDLK_DOWN,
			Up = SDL.SDL_Keycode.SDLK_UP, Jump = SDL.SDL_Keycode.SDLK_x, Run_ = SDL.SDL_Keycode.SDLK_z, Enter = SDL.SDL_Keycode.SDLK_RETURN,
			Escape = SDL.SDL_Keycode.SDLK_ESCAPE;

		[Fact]
		public void ProgramStartsToTheDisclaimer()
		{
			var info = new ProcessStartInfo("mono", "SuperBernieWorld.exe -novsync")
			{
				WorkingDirectory = ProgramFolder,
				UseShellExecute = false,
				RedirectStandardOutput = true,
			};
			using (var program = Process.Start(info))
			{
				var output = "";
				var line = program.StandardOutput.ReadLineAsync();
				var timeout = DateTime.Now.AddMinutes(1);
				while (DateTime.Now < timeout && !output.Contains("Starting 'Disclaimer' mode") && line != null)
				{
					if (!line.Wait(100))
						continue;
					output += line.Result + "\n";
					line = line.Result == null ? null : program.StandardOutput.ReadLineAsync();
				}
				if (!program.HasExited)
					program.Kill();
				program.WaitForExit();
				Assert.Contains("Initializing assets", output);
				Assert.Contains("Starting 'Disclaimer' mode", output);
			}
		}

		static IEnumerable<Map> Backdrops => new[] { AssetType.World1ParallaxBg, AssetType.World2ParallaxBg, AssetType.World3ParallaxBg, AssetType.World4ParallaxBg }.Select(Assets.Get<Map>);

		[Fact]
		public void AnyKeyLeavesTheDisclaimerForTheTitle()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				// Content is in: the fonts and the coin tile came with it.
				Assert.IsType<Disclaimer>(game.Mode);
				Assert.Same(Assets.Get<PixelFont>(AssetType.MainFontKeyboard), Core.MainFont);
				Assert.NotEqual(default(TileID), Core.CoinTile);
				yield return game.ToTitle();
				Assert.Equal(-1, SpeedrunHelper.State.CurrentLevel);
				Assert.Equal(0, SpeedrunHelper.State.GameStarted);
				// The title's scenes are the four worlds, each before its own backdrop.
				Assert.Equal(Backdrops, Field<GameRenderer[]>(game.Mode, "renderers").Take(4).Select(r => r.Background));
			}
		}

		[Fact]
		public void NewGameShowsTheCutsceneTheLevelCardAndTheFirstLevel()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				yield return game.ToTitle();
				// New Game is selected; Enter chooses it as it is let go.
				yield return game.Tap(Enter);
				yield return game.UntilMode<Cutscene>();
				Assert.Equal(AssetType.PortraitCruz, Field<Dialogue[]>(game.Mode, "dialogue")[0].Portrait);
				Assert.Equal(1, SpeedrunHelper.State.GameStarted);
				// Each line is typed out; a key shows it whole, the next goes on.
				while (!(game.Mode is PreLevel))
					yield return game.Tap(Enter);
				yield return game.UntilMode<Game>();
				Assert.Equal(0, game.MapIndex);
				Assert.Equal(0, SpeedrunHelper.State.CurrentLevel);
			}
		}

		[Fact]
		public void ALevelIsPlayedWithTheKeyboard()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				yield return game.ToLevel(0);
				var player = game.Player;
				var map = game.Map;

				// Run right over the three coins on the ground; the key is held.
				game.Key(Right, true);
				game.Key(Run_, true);
				yield return game.Wait(0.9);
				game.Key(Right, false);
				game.Key(Run_, false);
				Assert.True(player.X > 8.5, "ran to " + player.X);
				Assert.Equal(3, Score.Votes);
				Assert.Equal(0, map.Layers.Single(l => l.IsCoinLayer).Tiles[7, 12].Tile);

				// Under the block with the cheese, a jump bonks it out.
				yield return game.Until(() => player.SpeedX == 0);
				player.X = 10.5;
				var cheese = map.Entities.OfType<Cheese>().Single();
				game.Key(Jump, true);
				yield return game.Wait(0.2);
				Assert.True(player.Y < 12.5, "jumped to " + player.Y);
				game.Key(Jump, false);
				yield return game.Wait(0.5);
				Assert.True(cheese.Activated);
				Assert.True(cheese.Y < 10, "the cheese is at " + cheese.Y);

				// Falling onto a magamba stomps it.
				var magamba = map.Entities.OfType<Magamba>().OrderBy(e => e.X).First();
				player.X = magamba.X;
				player.Y = magamba.Y - 1.5;
				player.SpeedX = 0;
				yield return game.Until(() => magamba.Dying || player.Dying);
				Assert.False(player.Dying);

				// A fall into the pit ends this try and starts the level again.
				var first = game.Mode;
				player.X = 25.5;
				player.Y = 13;
				yield return game.Until(() => game.Mode != first);
				Assert.IsType<Game>(game.Mode);
				Assert.Equal(0, game.MapIndex);
				Assert.NotSame(player, game.Player);
			}
		}

		[Fact]
		public void TheFlagEndsTheLevelAndTheNextBegins()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				yield return game.ToLevel(0);
				// On the flag's base.
				game.Player.X = 40.6;
				game.Player.Y = 12;
				yield return game.Until(() => SpeedrunHelper.State.Cutscene == SpeedrunState.CutsceneState.Flag);
				yield return game.UntilMode<PreLevel>();
				yield return game.UntilMode<Game>();
				Assert.Equal(1, game.MapIndex);
				Assert.Equal(1, SpeedrunHelper.State.CurrentLevel);
				Assert.Equal(SpeedrunState.CutsceneState.None, SpeedrunHelper.State.Cutscene);
			}
		}

		[Fact]
		public void TheLeverOfACastleLeadsToTheNextWorld()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				yield return game.ToLevel(2);
				var map = game.Map;
				Assert.Equal(133, map.Layers[0].Tiles[42, 13].Tile);
				// Past the lever, at the end of the bridge the boss stands on.
				game.Player.X = 43.6;
				yield return game.Until(() => SpeedrunHelper.State.Cutscene == SpeedrunState.CutsceneState.Bernie);
				yield return game.UntilMode<Cutscene>();
				// The bridge went, column by column from the lever.
				Assert.Equal(default(TileID), map.Layers[0].Tiles[42, 13]);
				Assert.Equal(default(TileID), map.Layers[0].Tiles[34, 13]);
				Assert.Equal(AssetType.PortraitJordan, Field<Dialogue[]>(game.Mode, "dialogue")[0].Portrait);
			}
		}

		[Fact]
		public void TheLastCastleEndsTheGameThenTheCreditsRoll()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				yield return game.ToLevel(11);
				// Near the last boss, who speaks before Bernie walks to the lever.
				game.Player.X = 29.5;
				yield return game.Until(() => SpeedrunHelper.State.Cutscene == SpeedrunState.CutsceneState.TrumpChat);
				yield return game.UntilMode<EndScreen>();
				yield return game.Tap(Escape);
				yield return game.UntilMode<Credits>();
				Assert.True(Field<bool>(game.Mode, "fromEndGame"));
				Assert.Equal(Backdrops, Field<GameRenderer[]>(game.Mode, "renderers").Take(4).Select(r => r.Background));
				yield return game.Tap(Escape);
				yield return game.UntilMode<Titlescreen>();
				// The title's Credits, the fifth row.
				for (int i = 0; i < 4; i++)
					yield return game.Tap(Down);
				yield return game.Tap(Enter);
				yield return game.UntilMode<Credits>();
				Assert.False(Field<bool>(game.Mode, "fromEndGame"));
			}
		}

		[Fact]
		public void PauseAndTheMenuBackToTheTitle()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				yield return game.ToLevel(0);
				yield return game.Tap(Enter);
				Assert.True(Field<bool>(game.Mode, "paused"));
				Assert.Equal(TimeSpan.Zero, game.Mode.GetElapsedGameTime(TimeSpan.FromSeconds(1)));
				yield return game.Tap(Escape);
				Assert.False(Field<bool>(game.Mode, "paused"));
				// Exit to title? Yes is selected; right goes to No and left back.
				yield return game.Tap(Escape);
				Assert.True(game.Menu.InMenu());
				Assert.Equal("Yes", game.Menu.Selected.Text);
				yield return game.Tap(Right);
				Assert.Equal("No", game.Menu.Selected.Text);
				yield return game.Tap(Left);
				yield return game.Tap(Enter);
				yield return game.UntilMode<Titlescreen>();
			}
		}

		[Fact]
		public void TheVolumeRowsAreStoredAndReadAtTheNextStart()
		{
			double sfx = 0, music = 0;
			Run.Play(Script);
			Assert.Equal(((int)Math.Round(sfx * 100)).ToString(), new Brivizo.IO.Storage("SuperBernieWorld").ReadText("sfxvolume"));
			Run.Play(Check);
			IEnumerable<object> Script(Run game)
			{
				yield return game.ToTitle();
				var start = SuperBernieWorld.Audio.SfxVolume;
				yield return game.Tap(Down);
				yield return game.Tap(Down);
				// Left lowers the row's volume by a tenth, right raises it.
				yield return game.Tap(Left);
				Assert.Equal(Math.Round(start - 0.1, 2), SuperBernieWorld.Audio.SfxVolume, 6);
				Assert.StartsWith("Sfx Volume: " + Calc.Round(SuperBernieWorld.Audio.SfxVolume * 100) + "%", game.Menu.Selected.Text);
				yield return game.Tap(Down);
				yield return game.Tap(Left);
				yield return game.Tap(Left);
				yield return game.Tap(Right);
				sfx = SuperBernieWorld.Audio.SfxVolume;
				music = SuperBernieWorld.Audio.MusicVolume;
			}
			IEnumerable<object> Check(Run game)
			{
				Assert.Equal(sfx, SuperBernieWorld.Audio.SfxVolume, 6);
				Assert.Equal(music, SuperBernieWorld.Audio.MusicVolume, 6);
				yield break;
			}
		}

		[Fact]
		public void TheLinksOpenTheirAddressWithTheSystemOpener()
		{
			// The opener, a script in front of the PATH that notes the address it is given.
			var folder = Path.Combine(Path.GetTempPath(), "sbw-opener-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var opened = Path.Combine(folder, "opened");
			System.IO.File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
			Process.Start("chmod", "+x " + Path.Combine(folder, "xdg-open")).WaitForExit();
			var path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
			try
			{
				Run.Play(Script);
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
			Assert.Equal("https://studio.example/sequel/\n", System.IO.File.ReadAllText(opened));
			Directory.Delete(folder, true);

			IEnumerable<object> Script(Run game)
			{
				yield return game.ToTitle();
				yield return game.Tap(Down);
				Assert.Equal("Check out the Sequel", game.Menu.Selected.Text);
				yield return game.Tap(Enter);
				yield return game.Until(() => System.IO.File.Exists(opened));
			}
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			Run.Play(Script);
			// Exit ran: the speed-run block is freed.
			Assert.Null(SpeedrunHelper.State);
			IEnumerable<object> Script(Run game)
			{
				yield return game.ToTitle();
				// Up from New Game wraps round to Exit.
				yield return game.Tap(Up);
				Assert.Equal("Exit", game.Menu.Selected.Text);
				game.Key(Enter, true);
				yield return null;
				game.Key(Enter, false);
				yield return game.Wait(10);
				throw new Exception("Exit did not close the window");
			}
		}

		[Fact]
		public void GamepadInputSwitchesTheButtonFont()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				Assert.Same(Assets.Get<PixelFont>(AssetType.MainFontKeyboard), Core.MainFont);
				// Known by its vendor, by its GUID, or neither (the desktop default).
				game.ChangeInputDevice(InputDevice.Gamepad, new Gamepad(0, "4c05c405000000000000000000000000"));
				Assert.Same(Assets.Get<PixelFont>(AssetType.MainFontPlayStation), Core.MainFont);
				game.ChangeInputDevice(InputDevice.Gamepad, new Gamepad(0, "83056020"));
				Assert.Same(Assets.Get<PixelFont>(AssetType.MainFontNintendo), Core.MainFont);
				game.ChangeInputDevice(InputDevice.Gamepad, new Gamepad(0, "ffffffff"));
				Assert.Same(Assets.Get<PixelFont>(AssetType.MainFontXbox), Core.MainFont);
				// Any key goes back to the keyboard's.
				yield return game.Tap(Run_);
				Assert.Same(Assets.Get<PixelFont>(AssetType.MainFontKeyboard), Core.MainFont);
			}
		}

		[Fact]
		public void ALevelIsReadFromTiledJsonWithItsEntities()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				var map = Assets.Maps[0];
				Assert.Equal(12, Assets.Maps.Count);
				Assert.Equal(52, map.Width);
				Assert.Equal(15, map.Height);
				var ground = map.Layers.Single();
				Assert.True(ground.Blocks);
				Assert.Equal(new TileID(1, 1), ground.Tiles[0, 13]);
				Assert.Equal(default(TileID), ground.Tiles[25, 13]);
				Assert.Same(Assets.Get<Tileset>(AssetType.TilesetOutdoor1), map.Tilesets[1].Tileset);
				var bernie = map.Entities.OfType<Bernie>().Single();
				Assert.Equal(2, bernie.X);
				Assert.Equal(13, bernie.Y);
				var cheese = map.Entities.OfType<Cheese>().Single();
				Assert.Equal(10.5, cheese.X);
				Assert.Equal(10, cheese.Y);
				Assert.All(map.Entities.OfType<Magamba>(), m => Assert.True(m.Mirror));

				// A playable copy: blocks become entities, coins move to a layer of their own, the
				// flag is found at its base.
				var level = map.MakeInstance();
				Assert.Equal(new[] { 10.5, 11.5 }, level.Entities.OfType<TileEntity>().Select(e => e.X));
				Assert.Equal(159, level.Layers[0].Tiles[10, 9].Tile);
				Assert.Equal(6, level.Layers.Single(l => l.IsCoinLayer).Tiles.Cast<TileID>().Count(t => t == Core.CoinTile));
				Assert.Equal(40.5, level.FlagX);
				Assert.Equal(12, level.FlagPoleBaseY);
				Assert.Equal(38, map.Layers[0].Tiles[6, 12].Tile);
				yield break;
			}
		}

		[Fact]
		public void AHeadBonkReleasesThePowerUpInItsBlock()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				var level = Assets.Maps[0].MakeInstance();
				var player = level.Entities.OfType<Bernie>().Single();
				var cheese = level.Entities.OfType<Cheese>().Single();
				Func<double, TileEntity> block = x => level.Entities.OfType<TileEntity>().Single(e => e.X == x);
				Physics.Reset();
				// Rising under the empty block, then under the cheese's.
				foreach (var x in new[] { 11.5, 10.5 })
				{
					player.X = x;
					player.Y = 12;
					player.SpeedY = -0.075;
					SuperBernieWorld.Time.Update(TimeSpan.Zero, TimeSpan.Zero);
					var time = TimeSpan.FromSeconds(0.25);
					Physics.Resolve(level, ref time);
					Assert.NotNull(block(x).AI);
					Assert.Equal(x == 10.5, cheese.Activated);
				}
				yield break;
			}
		}

		[Fact]
		public void AStompKillsAndASideHitHurts()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				Core.BernieState = BernieState.Small;
				foreach (var stomp in new[] { true, false })
				{
					var level = Assets.Maps[0].MakeInstance();
					var player = level.Entities.OfType<Bernie>().Single();
					var magamba = level.Entities.OfType<Magamba>().First();
					magamba.Activate();
					Physics.Reset();
					player.X = magamba.X + (stomp ? 0 : 0.5);
					player.Y = magamba.Y - (stomp ? 0.6 : 0);
					player.SpeedY = stomp ? 0.02 : 0;
					player.OnGround = !stomp;
					// Twelve steps of physics, the frame's time left out.
					SuperBernieWorld.Time.Update(TimeSpan.Zero, TimeSpan.Zero);
					var time = TimeSpan.FromSeconds(0.05);
					Physics.Resolve(level, ref time);
					Assert.Equal(stomp, magamba.Dying);
					Assert.Equal(!stomp, player.Dying);
					if (stomp)
						Assert.True(player.SpeedY < 0, "bounced at " + player.SpeedY);
				}
				yield break;
			}
		}

		[Fact]
		public void AssetsGetFailsOnAMissingOrMistypedAsset()
		{
			Run.Play(Script);
			IEnumerable<object> Script(Run game)
			{
				Assert.Throws<KeyNotFoundException>(() => Assets.Get<Effect>(AssetType.FxPalette));
				Assert.Throws<InvalidCastException>(() => Assets.Get<Texture>(AssetType.BernieSpriteSmall));
				yield break;
			}
		}

		[Fact]
		public void AnUnknownObjectTypeFailsAsEntityLoadException()
		{
			Func<string, string> map = obj => "{ \"width\": 1, \"height\": 1, \"layers\": [ { \"type\": \"objectgroup\", \"visible\": true, \"objects\": [ " + obj + " ] } ] }";
			var unknown = Assert.Throws<EntityLoadException>(() => TiledMapReader.LoadFromJson(map("{ \"type\": \"Dragon\", \"name\": \"d1\", \"x\": 0, \"y\": 0, \"width\": 16, \"height\": 16 }")));
			Assert.Equal("Unknown map entity of type 'dragon' in map. Name was 'd1'.", unknown.Message);
			Assert.Throws<EntityLoadException>(() => TiledMapReader.LoadFromJson(map("{ \"x\": 0, \"y\": 0 }")));
		}
	}
}
