using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LD32;
using LD32.Entities;
using SDL2;
using Xunit;

namespace Brivizo.Tests.UltraHatDimension
{
	/// <summary>
	/// The game as Program.Main starts it, its content copied beside the tests, its keys pressed as
	/// SDL events.
	/// </summary>
	[Collection("Window")]
	public class UltraHatDimensionTests
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>
		/// Once the game has started, runs its steps one a frame: a step that returns false runs
		/// again the next frame, the run ends after the last.
		/// </summary>
		class UhdRun : Container
		{
			readonly Func<UhdRun, bool>[] steps;
			int step;
			public Exception Failure;
			public TimeSpan Time;

			public UhdRun(Func<UhdRun, bool>[] steps) : base("main", 1024, 600)
			{
				this.steps = steps;
			}

			public Game Game { get { return (Game)typeof(Container).GetField("game", Private).GetValue(this); } }

			public List<Scene> Scenes { get { return (List<Scene>)typeof(Game).GetField("scenes", Private).GetValue(Game); } }

			public T Scene<T>() where T : Scene { return Scenes.OfType<T>().FirstOrDefault(); }

			public Player Player { get { return Scene<LevelScene>().Entities.OfType<Player>().Single(); } }

			/// <summary>
			/// The level waits for a move: started and no one else's turn.
			/// </summary>
			public bool Ready
			{
				get
				{
					var level = Scene<LevelScene>();
					return level != null && level.CanUndo && (bool)typeof(LevelScene).GetField("started", Private).GetValue(level);
				}
			}

			public bool Press(SDL.SDL_Keycode key)
			{
				foreach (var down in new[] { true, false })
				{
					var e = new SDL.SDL_Event();
					e.key.type = down ? SDL.SDL_EventType.SDL_KEYDOWN : SDL.SDL_EventType.SDL_KEYUP;
					e.key.keysym.sym = key;
					Input.HandleEvent(ref e);
				}
				return true;
			}

			public override void Update(TimeSpan gameTime, TimeSpan elapsed)
			{
				base.Update(gameTime, elapsed);
				Time = gameTime;
				if (Game == null)
					return;
				try
				{
					if (gameTime > TimeSpan.FromSeconds(90))
						throw new TimeoutException("Step " + step + " did not end.");
					if (steps[step](this) && ++step == steps.Length)
						Close();
				}
				catch (Exception e)
				{
					Failure = e;
					Close();
				}
			}
		}

		static readonly string TestFolder = Path.GetDirectoryName(typeof(UltraHatDimensionTests).Assembly.Location) + Path.DirectorySeparatorChar;

		/// <summary>
		/// Runs the game with a fresh storage folder (and persistent.json when given) until its
		/// steps are done.
		/// </summary>
		static UhdRun Run(string persistent, params Func<UhdRun, bool>[] steps)
		{
			var folder = Path.Combine(Path.GetTempPath(), "uhd-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(folder + "Content" + Path.DirectorySeparatorChar + "Temp");
			if (persistent != null)
				System.IO.File.WriteAllText(folder + "persistent.json", persistent);
			LD32.Program.OutputPath = folder;
			LD32.Program.TempPath = folder + "Content" + Path.DirectorySeparatorChar + "Temp";
			// The game reads Content/ beside the application, here the tests' folder, where the build
			// copies it; the test host's own folder is the application's.
			var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", Private).GetValue(AppDomain.CurrentDomain);
			var appBase = setup.ApplicationBase;
			setup.ApplicationBase = TestFolder;
			var run = new UhdRun(steps);
			try
			{
				using (run)
					run.Run();
			}
			finally
			{
				setup.ApplicationBase = appBase;
				LD32.Program.SkipArgument = null;
				LD32.Program.MapArgument = null;
			}
			if (run.Failure != null)
				throw new Exception(run.Failure.Message, run.Failure);
			return run;
		}

		static Func<UhdRun, bool> Key(SDL.SDL_Keycode key)
		{
			return r => r.Ready && r.Press(key);
		}

		static Func<UhdRun, bool> Wait(double seconds)
		{
			TimeSpan? end = null;
			return r =>
			{
				if (end == null)
					end = r.Time + TimeSpan.FromSeconds(seconds);
				return r.Time >= end;
			};
		}

		/// <summary>
		/// Presses space now and then through the texts until the level of that name runs.
		/// </summary>
		static Func<UhdRun, bool> ThroughTextsTo(string level)
		{
			var next = TimeSpan.Zero;
			return r =>
			{
				var scene = r.Scene<LevelScene>();
				if (scene != null && scene.LevelName == level)
					return r.Ready;
				if (r.Time > next && r.Scene<Intermission>() != null)
				{
					r.Press(SDL.SDL_Keycode.SDLK_SPACE);
					next = r.Time + TimeSpan.FromSeconds(0.4);
				}
				return false;
			};
		}

		static Func<UhdRun, bool> Check(Action<UhdRun> check)
		{
			return r =>
			{
				check(r);
				return true;
			};
		}

		[Fact]
		public void StartsByPreloadingEverythingAndShowsTheTitle()
		{
			Title title = null;
			Run(null, r => (title = r.Scene<Title>()) != null);

			Assert.False(title.Floor2Unlocked);
			Assert.Empty(new[] { "1-0", "1-1", "1-2", "2-1", "2-2", "c1", "c2", "c3", "c4", "c5", "c6", "c7", "c8", "c9", "jail" }.Except(Maps.MapData.Keys));
			Assert.Equal(Direction.DirRight, Maps.DefaultTileDefs.GetTileDef(9).PushDirection);
			Assert.Equal("English", LD32.Localization.CurrentLanguage.Name);
			Assert.Equal("Floor 1: the hall.", Story.Text["1-1"][0]);
			Assert.True(Animations.Cursor.Animations["default"].PlayThrough);
			Assert.NotNull(LD32.Editing.Blobs.Walls);
		}

		[Fact]
		public void FloorsAndMapSelectShowLockedAndOpenStages()
		{
			var stages = new List<string>();
			Func<UhdRun, bool> record = r =>
			{
				var select = r.Scene<MapSelect>();
				if (select == null)
					return false;
				stages.Add(string.Join(" ", select.Levels.Select(l => l.Stage + (l.Unlocked ? "" : "?"))));
				return r.Press(SDL.SDL_Keycode.SDLK_ESCAPE);
			};
			Func<UhdRun, bool> title = r => r.Scene<Title>() != null;
			Run("{\"language\":\"English\",\"floor2Unlock\":true,\"floor3Unlock\":false,\"floor4Unlock\":false,\"floor5Unlock\":false,\"unlockedMaps\":[\"1-2\"]}",
				title, r => r.Press(SDL.SDL_Keycode.SDLK_DOWN) && r.Press(SDL.SDL_Keycode.SDLK_DOWN) && r.Press(SDL.SDL_Keycode.SDLK_RETURN),
				// Floor 3 is locked: confirming it does nothing.
				Wait(0.5), Check(r => Assert.NotNull(r.Scene<Title>())),
				r => r.Press(SDL.SDL_Keycode.SDLK_UP) && r.Press(SDL.SDL_Keycode.SDLK_RETURN), record,
				title, r => r.Press(SDL.SDL_Keycode.SDLK_RETURN), record, title);

			Assert.Equal(new[] { "2-1 2-2?", "1-1 1-2" }, stages);
		}

		[Fact]
		public void PlaysALevelToItsDoorAndTheNextStarts()
		{
			var right = Key(SDL.SDL_Keycode.SDLK_RIGHT);
			Run(null,
				r => r.Scene<Title>() != null && r.Press(SDL.SDL_Keycode.SDLK_RETURN),
				r => r.Scene<MapSelect>() != null && r.Press(SDL.SDL_Keycode.SDLK_RETURN),
				ThroughTextsTo("1-1"),
				right, right, r => r.Ready,
				// The guests have had their turn: A's hat beats B's.
				Check(r => Assert.Equal(new[] { false, true }, r.Scene<LevelScene>().Entities.OfType<Guest>().Select(g => g.Ko))),
				right, Check(r => Assert.Equal(0, r.Player.Hat)),
				right, right, right, Check(r => Assert.True(r.Player.HasKey)),
				Key(SDL.SDL_Keycode.SDLK_DOWN), right, right, right,
				r => r.Scene<LevelScene>().Finished,
				Check(r =>
				{
					Assert.True(r.Game.IsLevelUnlocked("1-2"));
					Assert.False(r.Game.IsLevelUnlocked("2-1"));
				}),
				r => r.Scene<Hud>().PressAnyKey && r.Press(SDL.SDL_Keycode.SDLK_SPACE),
				r => r.Scene<Intermission>() != null,
				ThroughTextsTo("1-2"));
		}

		[Fact]
		public void StoryTextComesBetweenLevels()
		{
			List<string> shown = null;
			LD32.Program.SkipArgument = "1-2";
			Run(null,
				r => (shown = (List<string>)typeof(Intermission).GetField("story", Private).GetValue(r.Scene<Intermission>())) != null,
				ThroughTextsTo("1-2"));

			Assert.Equal(new[] { "The streams carry everyone along." }, shown);
		}

		[Fact]
		public void UndoTakesBackAMoveAndResetStartsTheLevelAgain()
		{
			var right = Key(SDL.SDL_Keycode.SDLK_RIGHT);
			LevelScene first = null;
			LD32.Program.SkipArgument = "2-1";
			Run(null, ThroughTextsTo("2-1"),
				Key(SDL.SDL_Keycode.SDLK_DOWN), Key(SDL.SDL_Keycode.SDLK_DOWN), right, right, right, right,
				// The switch and the hat each left a state to go back to.
				Check(r => Assert.Equal(2, r.Scene<LevelScene>().GetUndoCount())),
				Check(r => Assert.Equal(0, r.Player.Hat)),
				Key(SDL.SDL_Keycode.SDLK_u),
				Check(r =>
				{
					Assert.Equal(new[] { 5, 4, -1 }, new[] { r.Player.TileX, r.Player.TileY, r.Player.Hat });
					Assert.Single(r.Scene<LevelScene>().Entities.OfType<HatA>());
					// The gate the switch opened stays open.
					Assert.Null(r.Scene<LevelScene>().Level.GetBlockTileDef(8, 4));
					first = r.Scene<LevelScene>();
				}),
				Key(SDL.SDL_Keycode.SDLK_r),
				r => r.Scene<LevelScene>() != first && r.Ready,
				Check(r =>
				{
					Assert.Equal(new[] { 2, 2 }, new[] { r.Player.TileX, r.Player.TileY });
					Assert.NotNull(r.Scene<LevelScene>().Level.GetBlockTileDef(8, 4));
				}));
		}

		[Fact]
		public void HelpShowsTheDiagramAndEscapeAsksBeforeLeavingForTheTitle()
		{
			LD32.Program.SkipArgument = "2-1";
			Run(null, ThroughTextsTo("2-1"),
				Key(SDL.SDL_Keycode.SDLK_h), Check(r => Assert.True(Hud.ShowDiagram)),
				Key(SDL.SDL_Keycode.SDLK_h), Check(r => Assert.False(Hud.ShowDiagram)),
				Key(SDL.SDL_Keycode.SDLK_ESCAPE), Wait(0.1), Check(r => Assert.True(r.Scene<Hud>().ExitToTitle)),
				// "No" is chosen first: confirming it closes the dialog.
				r => r.Press(SDL.SDL_Keycode.SDLK_RETURN), Wait(0.1), Check(r => Assert.False(r.Scene<Hud>().ExitToTitle)),
				Key(SDL.SDL_Keycode.SDLK_ESCAPE), Wait(0.1), r => r.Press(SDL.SDL_Keycode.SDLK_RIGHT), Wait(0.1),
				r => r.Press(SDL.SDL_Keycode.SDLK_RETURN),
				r => r.Scene<Title>() != null);
		}

		/// <summary>
		/// A room of 8x3 tiles from text rows ('#' wall, '.' floor), its things as given.
		/// </summary>
		static string Map(string[] rows, string things, bool canttouchthis = true)
		{
			var floor = string.Join(",", rows.SelectMany(row => row.Select(c => c == '#' ? "0" : "1")));
			var walls = string.Join(",", rows.SelectMany(row => row.Select(c => c == '#' ? "2" : "0")));
			var layer = "{{\"name\":\"{0}\",\"type\":\"tilelayer\",\"x\":0,\"y\":0,\"width\":" + rows[0].Length + ",\"height\":" + rows.Length + ",\"opacity\":1,\"visible\":true,\"data\":[{1}]}}";
			var json = "{\"width\":" + rows[0].Length + ",\"height\":" + rows.Length + ",\"tilewidth\":16,\"tileheight\":16,\"properties\":{\"name\":\"Test\"},\"layers\":[" +
				string.Format(layer, "floor", floor) + (canttouchthis ? "," + string.Format(layer, "canttouchthis", walls) : "") +
				",{\"name\":\"things\",\"type\":\"objectgroup\",\"x\":0,\"y\":0,\"objects\":[" + things + "]}]," +
				"\"tilesets\":[{\"firstgid\":1,\"image\":\"tile.png\",\"imagewidth\":128,\"imageheight\":128,\"margin\":0,\"spacing\":0,\"name\":\"tile\",\"tilewidth\":16,\"tileheight\":16,\"properties\":{}}]}";
			var file = Path.Combine(Path.GetTempPath(), "uhd-map-" + Guid.NewGuid().ToString("N") + ".json");
			System.IO.File.WriteAllText(file, json);
			return file;
		}

		static string Thing(int id, string name, int x, int y, string properties = "")
		{
			return "{\"id\":" + id + ",\"name\":\"" + name + "\",\"x\":" + x * 16 + ",\"y\":" + y * 16 + ",\"properties\":{" + properties + "}}";
		}

		static readonly string[] Room = { "########", "#......#", "########" };

		[Fact]
		public void AGuestPushedByItsHatSlidesToTheWallAndUndoBringsItBack()
		{
			var right = Key(SDL.SDL_Keycode.SDLK_RIGHT);
			LD32.Program.MapArgument = Map(Room, Thing(1, "player", 1, 1) + "," + Thing(2, "hat", 2, 1, "\"type\":\"B\"") + "," + Thing(3, "guest", 3, 1, "\"meeple\":\"B\""));
			Run(null, r => r.Ready,
				right, Check(r => Assert.Equal(1, r.Player.Hat)),
				right, r => r.Ready,
				Check(r =>
				{
					var guest = r.Scene<LevelScene>().Entities.OfType<Guest>().Single();
					Assert.Equal(new[] { 6, 2, -1 }, new[] { guest.TileX, r.Player.TileX, r.Player.Hat });
				}),
				Key(SDL.SDL_Keycode.SDLK_u),
				Check(r => Assert.Equal(new[] { 3, 1 }, new[] { r.Scene<LevelScene>().Entities.OfType<Guest>().Single().TileX, r.Player.Hat })));
		}

		[Fact]
		public void AMapWithoutAPlayerOrAWallLayerFails()
		{
			LD32.Program.MapArgument = Map(Room, Thing(1, "door", 5, 1));
			Assert.IsType<NullReferenceException>(Assert.ThrowsAny<Exception>(() => Run(null, r => false)).GetBaseException());

			LD32.Program.MapArgument = Map(Room, Thing(1, "player", 1, 1), false);
			Assert.IsType<NullReferenceException>(Assert.ThrowsAny<Exception>(() => Run(null, r => r.Ready, Key(SDL.SDL_Keycode.SDLK_RIGHT), r => false)).GetBaseException());
		}

		[Fact]
		public void EachHatBeatsTheNextInTheCycle()
		{
			for (int hat = 0; hat < 4; hat++)
			{
				var guest = new Guest(null, hat, hat, 0, 0);
				for (int other = 0; other < 4; other++)
				{
					Assert.Equal(other == (hat + 1) % 4, guest.IsStrongAgainst(other));
					Assert.Equal(other == (hat + 3) % 4, guest.IsWeakAgainst(other));
				}
			}
		}

		[Fact]
		public void TheStoryGivesEachStageATextAndAMapAndFlagsFloorsAndTheEnd()
		{
			Story.Parse("intro\n\"a\"\n1-1\n\"b\"\n2-1\n\"c\"\nend\n\"d\"\n");
			var scenes = Story.GetSceneInfo();

			Assert.Equal(new[] { "intro", "1-1", "1-1", "2-1", "2-1", "end" }, scenes.Select(s => s.Name));
			Assert.Equal(new[] { SceneType.Intermission, SceneType.Map }, scenes.Skip(3).Take(2).Select(s => s.Type).ToArray());
			Assert.Equal(2, scenes[3].Extra["UnlockFloor"]);
			Assert.False(scenes[1].Extra.ContainsKey("UnlockFloor"));
			Assert.True((bool)scenes[5].Extra["IsEnd"]);
		}
	}
}
