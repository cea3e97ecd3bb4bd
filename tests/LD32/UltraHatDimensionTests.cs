/*
 * Runs the game inside the test process and steers it frame by frame. Each test gives Run or
 * RunAgain a list of step functions. Those methods point the game's storage at a temporary folder
 * and its application base at the game's build folder, then run a UhdRun container whose Update
 * calls the current step once per frame until every step has returned true. Steps read the game's
 * non-public state through reflection and press keys by feeding SDL key events to
 * Input.HandleEvent. Program's static arguments are set before a run and reset after it, and a
 * step's exception is kept, the window closed, and rethrown once the loop has ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Brivizo.Video;
using LD32;
using LD32.Entities;
using SDL2;
using Xunit;
using K = SDL2.SDL.SDL_Keycode;

namespace Brivizo.Tests.UltraHatDimension
{
	/// <summary>
	/// The game as Program.Main starts it, its content copied beside the tests, its keys pressed as
	/// SDL events.
	/// </summary>
	[Collection("Window")]
	public class UltraHatDimensionTests : IDisposable
	{
		/// <summary>
		/// Instance members that are not public, such as Container.game, Game.scenes and
		/// LevelScene.started; static fields would not match these flags.
		/// </summary>
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>
		/// Once the game has started, runs its steps one a frame: a step that returns false runs
		/// again the next frame, the run ends after the last.
		/// </summary>
		class UhdRun : Container
		{
			/// <summary>
			/// Run in array order; the index below moves on only when the current step returns
			/// true, so a step returning false is simply called again next frame.
			/// </summary>
			readonly Func<UhdRun, bool>[] steps;
			/// <summary>
			/// Starts at 0; Update closes the window at the moment the increment makes it equal
			/// steps.Length, so it never indexes past the end.
			/// </summary>
			int step;
			/// <summary>
			/// Set from inside the game loop, where a throw would not reach the test; RunAgain
			/// rethrows it after Run returns.
			/// </summary>
			public Exception Failure;
			/// <summary>
			/// The gameTime of the latest Update; Wait and ThroughTextsTo measure their delays
			/// against it because steps get no time argument.
			/// </summary>
			public TimeSpan Time;

			/// <summary>
			/// An empty steps array is allowed: Update then closes the window as soon as preloading
			/// ends, and Game stays null.
			/// </summary>
			public UhdRun(Func<UhdRun, bool>[] steps) : base("main", 1024, 600)
			{
				this.steps = steps;
			}

			/// <summary>
			/// Read from the container's non-public field on each access; null until the game has
			/// started, and Update runs no step before then.
			/// </summary>
			public Game Game { get { return (Game)typeof(Container).GetField("game", Private).GetValue(this); } }

			/// <summary>
			/// Returns the game's own list object, so it reflects scene changes as they happen; it
			/// needs Game to be non-null.
			/// </summary>
			public List<Scene> Scenes { get { return (List<Scene>)typeof(Game).GetField("scenes", Private).GetValue(Game); } }

			/// <summary>
			/// Null when no such scene exists, which steps treat as "not yet" by returning false.
			/// </summary>
			public T Scene<T>() where T : Scene { return Scenes.OfType<T>().FirstOrDefault(); }

			/// <summary>
			/// Single throws when the level holds no player or more than one, and the call throws
			/// when no LevelScene exists; inside a step either becomes Failure.
			/// </summary>
			public Player Player { get { return Scene<LevelScene>().Entities.OfType<Player>().Single(); } }

			/// <summary>
			/// The level waits for a move: started and no one else's turn.
			/// </summary>
			public bool Ready
			{
				// False without a LevelScene; otherwise both CanUndo and the non-public started
				// flag have to be true.
				get
				{
					var level = Scene<LevelScene>();
					return level != null && level.CanUndo && (bool)typeof(LevelScene).GetField("started", Private).GetValue(level);
				}
			}

			/// <summary>
			/// Always returns true so it can be chained with &amp;&amp; inside a step, as in
			/// r.Scene&lt;Title&gt;() != null &amp;&amp; r.Press(...).
			/// </summary>
			public bool Press(SDL.SDL_Keycode key)
			{
				// Key down first and key up second, both in the same frame, so the game receives
				// one complete press.
				foreach (var down in new[] { true, false })
				{
					var e = new SDL.SDL_Event();
					e.key.type = down ? SDL.SDL_EventType.SDL_KEYDOWN : SDL.SDL_EventType.SDL_KEYUP;
					e.key.keysym.sym = key;
					Input.HandleEvent(ref e);
				}
				return true;
			}

			/// <summary>
			/// Runs the game first and the step afterwards, so every step sees the state of the
			/// current frame.
			/// </summary>
			public override void Update(TimeSpan gameTime, TimeSpan elapsed)
			{
				// A run of no steps closes the window as the preloading ends, before the game starts.
				if (steps.Length == 0 && !Content.LoadingContent && !Maps.Loading && LD32.Localization.Loaded && LD32.Editing.Blobs.Loaded)
				{
					// Returning here skips base.Update, so the game never gets a frame to start
					// in.
					Close();
					return;
				}
				// Steps rely on the game having advanced before they look at it, so this call has
				// to come first.
				base.Update(gameTime, elapsed);
				// Copied after the game update so Wait and ThroughTextsTo read this frame's time.
				Time = gameTime;
				// Preloading frames pass through here without running a step and without counting
				// toward the step index.
				if (Game == null)
					return;
				try
				{
					// Measured in game time from the start of the run; a step that never returns
					// true ends the run with a TimeoutException carrying its index.
					if (gameTime > TimeSpan.FromSeconds(90))
						throw new TimeoutException("Step " + step + " did not end.");
					// With three steps, the third returning true makes step 3, equal to Length,
					// and the window closes; a false result leaves step unchanged thanks to the
					// short-circuit.
					if (steps[step](this) && ++step == steps.Length)
						Close();
				}
				catch (Exception e)
				{
					// Catches both assertion failures and the timeout; closing here ends Run so
					// the error surfaces without waiting.
					Failure = e;
					Close();
				}
			}
		}

		/// <summary>
		/// The test assembly's folder. ProgramFolder goes three levels up from it and then into
		/// 013_LD32/bin/ plus this folder's last name, so a TestFolder of X/tests/bin/Debug yields
		/// X/013_LD32/bin/Debug/ with a trailing separator.
		/// </summary>
		static readonly string TestFolder = Path.GetDirectoryName(typeof(UltraHatDimensionTests).Assembly.Location);

		/// <summary>
		/// The game's own output folder, with its Content/ and Maps/.
		/// </summary>
		static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(TestFolder, "..", "..", "..", "013_LD32", "bin", Path.GetFileName(TestFolder))) + Path.DirectorySeparatorChar;

		/// <summary>
		/// Each storage folder made by Run, plus the configuration folder of the command line test;
		/// RunAgain reuses the last one added.
		/// </summary>
		readonly List<string> folders = new List<string>();

		/// <summary>
		/// xUnit calls this after each test, and each test gets its own instance, so only that
		/// test's folders are deleted, recursively.
		/// </summary>
		public void Dispose()
		{
			foreach (var folder in folders)
				Directory.Delete(folder, true);
		}

		/// <summary>
		/// Runs the game with a fresh storage folder (and persistent.json when given) until its
		/// steps are done.
		/// </summary>
		UhdRun Run(string persistent, params Func<UhdRun, bool>[] steps)
		{
			// Ends in a separator so paths such as folder + "persistent.json" can be built by
			// plain concatenation.
			var folder = Path.Combine(Path.GetTempPath(), "uhd-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			folders.Add(folder);
			// Creates Content and Content/Temp in one call; RunAgain points TempPath at the inner
			// folder.
			Directory.CreateDirectory(folder + "Content" + Path.DirectorySeparatorChar + "Temp");
			// Null starts the game with no saved progress.
			if (persistent != null)
				System.IO.File.WriteAllText(folder + "persistent.json", persistent);
			return RunAgain(steps);
		}

		/// <summary>
		/// Runs the game again with the storage folder of the last run.
		/// </summary>
		UhdRun RunAgain(params Func<UhdRun, bool>[] steps)
		{
			// Throws when Run has not been called first, since folders is empty then.
			var folder = folders.Last();
			// These statics have to be set before the container is built so the game reads and
			// writes inside the test folder.
			LD32.Program.OutputPath = folder;
			LD32.Program.TempPath = folder + "Content" + Path.DirectorySeparatorChar + "Temp";
			// The game reads Content/ beside the application, here its output folder; the test host's own
			// folder is the application's.
			var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", Private).GetValue(AppDomain.CurrentDomain);
			// Saved so the finally block can restore the test host's own base.
			var appBase = setup.ApplicationBase;
			setup.ApplicationBase = ProgramFolder;
			var run = new UhdRun(steps);
			// Saved because a step may change the current directory, as the custom pack test does.
			var directory = Environment.CurrentDirectory;
			try
			{
				// Run blocks until a step, a failure or the empty-steps check calls Close.
				using (run)
					run.Run();
			}
			finally
			{
				// Restored even when the game throws, so later tests resolve their paths from the
				// test host again.
				setup.ApplicationBase = appBase;
				Environment.CurrentDirectory = directory;
				// Only map files written under the temp path by Map are deleted; a relative path
				// such as Content\nosuchmap.json, or a null the game left behind, is skipped.
				if (LD32.Program.MapArgument != null && LD32.Program.MapArgument.StartsWith(Path.GetTempPath()))
					System.IO.File.Delete(LD32.Program.MapArgument);
				// Reset so the next run starts with no command line choices.
				LD32.Program.SkipArgument = null;
				LD32.Program.MapArgument = null;
				LD32.Program.UnlockAll = false;
			}
			// Wrapped with the original as its inner exception, which
			// AMapWithoutAPlayerOrAWallLayerFails reaches through GetBaseException.
			if (run.Failure != null)
				throw new Exception(run.Failure.Message, run.Failure);
			// Returned after the window has closed, so tests can still read Game and other state
			// from the finished run.
			return run;
		}

		/// <summary>
		/// One press per step, sent only while the level waits; consecutive Key steps therefore
		/// wait for each move to finish before the next one.
		/// </summary>
		static Func<UhdRun, bool> Key(SDL.SDL_Keycode key)
		{
			return r => r.Ready && r.Press(key);
		}

		static Func<UhdRun, bool> Wait(double seconds)
		{
			// Captured once per Wait call and fixed the first time the step runs; Wait(0.5) first
			// run at Time 12.0 s returns true once Time reaches 12.5 s.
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
			// Zero allows the first press as soon as an Intermission appears; after that presses
			// come at most every 0.4 s of game time.
			var next = TimeSpan.Zero;
			return r =>
			{
				var scene = r.Scene<LevelScene>();
				// Once the named level is showing, the step waits for it to accept moves instead
				// of pressing more keys.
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

		/// <summary>
		/// Presses the keys one after the other, in one frame.
		/// </summary>
		static Func<UhdRun, bool> Keys(params K[] keys)
		{
			// Press always returns true, so All goes through every key and all of them arrive in
			// the same frame.
			return r => keys.All(r.Press);
		}

		/// <summary>
		/// A failed assertion throws inside Update and becomes Failure; a passing one lets the next
		/// step run in the next frame.
		/// </summary>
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
			// The lambda stores the Title scene so it can be checked after the run has ended.
			Run(null, r => (title = r.Scene<Title>()) != null);

			Assert.False(title.Floor2Unlocked);
			// Except leaves the names that are missing from MapData, so an empty result means
			// every listed map was loaded.
			Assert.Empty(new[] { "1-0", "1-1", "1-2", "2-1", "2-2", "c1", "c2", "c3", "c4", "c5", "c6", "c7", "c8", "c9", "jail" }.Except(Maps.MapData.Keys));
			Assert.Equal(Direction.DirRight, Maps.DefaultTileDefs.GetTileDef(9).PushDirection);
			Assert.Equal("English", LD32.Localization.CurrentLanguage.Name);
			Assert.Equal("Floor 1: the hall.", Story.Text["1-1"][0]);
			Assert.True(Animations.Cursor.Animations["default"].PlayThrough);
			Assert.NotNull(LD32.Editing.Blobs.Walls);
			// Closing the window before the game has started ends it as well.
			Assert.Null(Run(null).Game);
		}

		[Fact]
		public void FloorsAndMapSelectShowLockedAndOpenStages()
		{
			var stages = new List<string>();
			// Stores the stage names of each MapSelect it sees, a "?" marking a locked stage, then
			// leaves with escape.
			Func<UhdRun, bool> record = r =>
			{
				var select = r.Scene<MapSelect>();
				if (select == null)
					return false;
				// A floor whose second stage is locked gives "2-1 2-2?".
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

			// 1-2 is open on the floor 1 listing because the save names it in unlockedMaps, while
			// 2-2 is listed as locked.
			Assert.Equal(new[] { "2-1 2-2?", "1-1 1-2" }, stages);
		}

		[Fact]
		public void PlaysALevelToItsDoorAndTheNextStarts()
		{
			// Key delegates hold no state, so one instance can appear several times in the step
			// list.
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
			// Makes the run begin at the story text that comes before 1-2 instead of at the title.
			LD32.Program.SkipArgument = "1-2";
			Run(null,
				r => (shown = (List<string>)typeof(Intermission).GetField("story", Private).GetValue(r.Scene<Intermission>())) != null,
				ThroughTextsTo("1-2"));

			// The first step reads the Intermission's non-public story list as soon as that scene
			// appears.
			Assert.Equal(new[] { "The streams carry everyone along." }, shown);
		}

		[Fact]
		public void UndoTakesBackAMoveAndResetStartsTheLevelAgain()
		{
			var right = Key(SDL.SDL_Keycode.SDLK_RIGHT);
			// Holds the scene seen after undo, so the reset step can wait for a different
			// LevelScene instance.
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
					// After undo the player is back at (5, 4) with no hat (-1), and the hat entity
					// is back on the map.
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
					// Reset builds the level afresh: the player returns to (2, 2) and the gate at
					// (8, 4) is closed again.
					Assert.Equal(new[] { 2, 2 }, new[] { r.Player.TileX, r.Player.TileY });
					Assert.NotNull(r.Scene<LevelScene>().Level.GetBlockTileDef(8, 4));
				}));
		}

		[Fact]
		public void HelpShowsTheDiagramAndEscapeAsksBeforeLeavingForTheTitle()
		{
			// Starts directly at 2-1, the level this test plays in.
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
			// '#' becomes 0 (no floor) and any other character 1; the walls layer below uses tile
			// 2 for '#'. The row "#.." gives floor 0,1,1 and walls 2,0,0.
			var floor = string.Join(",", rows.SelectMany(row => row.Select(c => c == '#' ? "0" : "1")));
			var walls = string.Join(",", rows.SelectMany(row => row.Select(c => c == '#' ? "2" : "0")));
			// The doubled braces stay literal braces in string.Format, with {0} the layer name and
			// {1} its tile data.
			var layer = "{{\"name\":\"{0}\",\"type\":\"tilelayer\",\"x\":0,\"y\":0,\"width\":" + rows[0].Length + ",\"height\":" + rows.Length + ",\"opacity\":1,\"visible\":true,\"data\":[{1}]}}";
			// Width is taken from the first row. Passing canttouchthis as false leaves out the
			// wall layer, as the failure test does.
			var json = "{\"width\":" + rows[0].Length + ",\"height\":" + rows.Length + ",\"tilewidth\":16,\"tileheight\":16,\"properties\":{\"name\":\"Test\"},\"layers\":[" +
				string.Format(layer, "floor", floor) + (canttouchthis ? "," + string.Format(layer, "canttouchthis", walls) : "") +
				",{\"name\":\"things\",\"type\":\"objectgroup\",\"x\":0,\"y\":0,\"objects\":[" + things + "]}]," +
				"\"tilesets\":[{\"firstgid\":1,\"image\":\"tile.png\",\"imagewidth\":128,\"imageheight\":128,\"margin\":0,\"spacing\":0,\"name\":\"tile\",\"tilewidth\":16,\"tileheight\":16,\"properties\":{}}]}";
			// Written under the temp path, so RunAgain deletes it after the run once it is set as
			// MapArgument.
			var file = Path.Combine(Path.GetTempPath(), "uhd-map-" + Guid.NewGuid().ToString("N") + ".json");
			System.IO.File.WriteAllText(file, json);
			return file;
		}

		static string Thing(int id, string name, int x, int y, string properties = "")
		{
			// Tile coordinates become pixels at 16 per tile: Thing(2, "hat", 2, 1) gives x 32 and
			// y 16; properties is inserted as raw JSON.
			return "{\"id\":" + id + ",\"name\":\"" + name + "\",\"x\":" + x * 16 + ",\"y\":" + y * 16 + ",\"properties\":{" + properties + "}}";
		}

		/// <summary>
		/// One corridor of floor from x 1 to 6 at y 1, with walls all around it.
		/// </summary>
		static readonly string[] Room = { "########", "#......#", "########" };

		[Fact]
		public void AGuestPushedByItsHatSlidesToTheWallAndUndoBringsItBack()
		{
			var right = Key(SDL.SDL_Keycode.SDLK_RIGHT);
			// Player at x 1, hat B at x 2 and a B guest at x 3, all in the same row.
			LD32.Program.MapArgument = Map(Room, Thing(1, "player", 1, 1) + "," + Thing(2, "hat", 2, 1, "\"type\":\"B\"") + "," + Thing(3, "guest", 3, 1, "\"meeple\":\"B\""));
			Run(null, r => r.Ready,
				right, Check(r => Assert.Equal(1, r.Player.Hat)),
				right, r => r.Ready,
				Check(r =>
				{
					var guest = r.Scene<LevelScene>().Entities.OfType<Guest>().Single();
					// The guest has slid to x 6, the last floor tile before the wall, while the
					// player stands at x 2 and the hat is gone (-1).
					Assert.Equal(new[] { 6, 2, -1 }, new[] { guest.TileX, r.Player.TileX, r.Player.Hat });
				}),
				Key(SDL.SDL_Keycode.SDLK_u),
				Check(r => Assert.Equal(new[] { 3, 1 }, new[] { r.Scene<LevelScene>().Entities.OfType<Guest>().Single().TileX, r.Player.Hat })));
		}

		[Fact]
		public void AMapWithoutAPlayerOrAWallLayerFails()
		{
			LD32.Program.MapArgument = Map(Room, Thing(1, "door", 5, 1));
			// The run fails and is rethrown wrapped; GetBaseException reaches the
			// NullReferenceException inside it.
			Assert.IsType<NullReferenceException>(Assert.ThrowsAny<Exception>(() => Run(null, r => false)).GetBaseException());

			// Without the wall layer the level starts, and the failure comes only when the first
			// move is made.
			LD32.Program.MapArgument = Map(Room, Thing(1, "player", 1, 1), false);
			Assert.IsType<NullReferenceException>(Assert.ThrowsAny<Exception>(() => Run(null, r => r.Ready, Key(SDL.SDL_Keycode.SDLK_RIGHT), r => false)).GetBaseException());
		}

		[Fact]
		public void EachHatBeatsTheNextInTheCycle()
		{
			// Hat 0 is strong against 1 and weak against 3; hat 3 wraps around, strong against 0
			// and weak against 2.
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
		public void TheStreamBrushFlowsTheWayItIsDraggedSidewaysFirst()
		{
			var brush = new LD32.Editing.StreamBrush();
			// A drag from (5, 5) to (4, 6) moves one tile left and one down, and the sideways part
			// sets Left.
			Assert.True(brush.Reorient(5, 5, 4, 6));
			Assert.Equal(Direction.DirLeft, brush.Direction);
			Assert.True(brush.Reorient(5, 5, 5, 6));
			Assert.Equal(Direction.DirDown, brush.Direction);
			// No movement returns false and leaves the earlier direction unchanged.
			Assert.False(brush.Reorient(5, 5, 5, 5));
			Assert.Equal(Direction.DirDown, brush.Direction);
		}

		[Fact]
		public void TheStoryGivesEachStageATextAndAMapAndFlagsFloorsAndTheEnd()
		{
			// Each bare line names a scene and the quoted line below it is that scene's text.
			Story.Parse("intro\n\"a\"\n1-1\n\"b\"\n2-1\n\"c\"\nend\n\"d\"\n");
			var scenes = Story.GetSceneInfo();

			// Stage names appear twice, as an intermission followed by a map, while intro and end
			// appear once.
			Assert.Equal(new[] { "intro", "1-1", "1-1", "2-1", "2-1", "end" }, scenes.Select(s => s.Name));
			Assert.Equal(new[] { SceneType.Intermission, SceneType.Map }, scenes.Skip(3).Take(2).Select(s => s.Type).ToArray());
			// Index 3 is the intermission of 2-1, which carries UnlockFloor 2; the one for 1-1
			// does not.
			Assert.Equal(2, scenes[3].Extra["UnlockFloor"]);
			Assert.False(scenes[1].Extra.ContainsKey("UnlockFloor"));
			Assert.True((bool)scenes[5].Extra["IsEnd"]);
		}

		[Fact]
		public void KnockingFabOutSendsHimOffThroughTheDoorAndHisLastHatEndsHimAndTheLevel()
		{
			var right = Key(K.SDLK_RIGHT);
			Fab fab = null;
			// Single throws when the level has no Fab, which would end the run with a Failure.
			Func<UhdRun, bool> findFab = r => (fab = r.Scene<LevelScene>().Entities.OfType<Fab>().Single()) != null;
			LD32.Program.SkipArgument = "5-1";
			Run(null, ThroughTextsTo("5-1"), findFab,
				// Bea takes the hat D and pushes guest D to Fab, whose hat A it beats.
				right, right, right,
				r => !r.Scene<LevelScene>().Entities.Contains(fab),
				Check(r => Assert.True(r.Scene<LevelScene>().Entities.OfType<Door>().Single().IsOpen)),
				Key(K.SDLK_DOWN), Key(K.SDLK_DOWN), right, right, right, right, right, right, right,
				r => r.Scene<LevelScene>().Finished,
				r => r.Scene<Hud>().PressAnyKey && r.Press(K.SDLK_SPACE),
				ThroughTextsTo("5-2"), findFab,
				// Guest C beats Fab's last hat, D.
				right, right, right,
				Check(r => Assert.Equal(600, r.Scene<LevelScene>().Level.Map.Layers[0][1, 1])),
				r => r.Scene<LevelScene>().Finished,
				Check(r =>
				{
					// The camera went to Fab and back, the colours were wiped and the tiles switched.
					Assert.Null(r.Scene<LevelScene>().CameraTarget);
					// The tile at (1, 1) was 600 during the boss sequence and is 0 once the level
					// has finished.
					Assert.Equal(0, r.Scene<LevelScene>().Level.Map.Layers[0][1, 1]);
					Assert.Equal(-1, fab.Hat);
					Assert.Equal(LevelScene.FinalBossCongrats, r.Scene<Hud>().Congrats);
				}));
		}

		[Fact]
		public void TheEndCreditsReplayLevelsUntilEscapeThenTheCommendationAndTheTitleShowsTheCredits()
		{
			Func<UhdRun, List<string>> story = r => (List<string>)typeof(Intermission).GetField("story", Private).GetValue(r.Scene<Intermission>());
			// Seven presses of down move the title menu cursor to the credits entry.
			Run(null, r => r.Scene<Title>() != null && Enumerable.Range(0, 7).All(i => r.Press(K.SDLK_DOWN)) && r.Press(K.SDLK_RETURN),
				r => r.Scene<Intermission>() != null,
				Check(r => Assert.Equal(Story.Text["Credits"], story(r))),
				Keys(K.SDLK_SPACE, K.SDLK_SPACE), r => r.Scene<Title>() != null);

			// Starts the run at the end-game credit sequence.
			LD32.Program.SkipArgument = "endgamecredits";
			Run(null, r => r.Scene<LevelScene>() != null,
				Check(r =>
				{
					Assert.Equal("c2", r.Scene<LevelScene>().LevelName);
					Assert.True(r.Scene<LevelScene>().DisableInput);
					Assert.Equal("#Placeholder story", ((List<string>)typeof(CreditSequence).GetField("lines", Private).GetValue(r.Scene<CreditSequence>()))[0]);
				}),
				Wait(1), Keys(K.SDLK_ESCAPE),
				r => r.Scene<CommendationScene>() != null,
				// Bea walks to the door by herself, and her move ends the scene.
				r => r.Scene<CommendationScene>().Finished);
		}

		[Fact]
		public void TheIntroVideoPlaysForItsLengthOrUntilAKeyAndTheStoryBegins()
		{
			VideoPlayer player = null;
			var started = TimeSpan.Zero;
			Func<UhdRun, bool> toVideo = r => r.Scene<Title>() != null && r.Press(K.SDLK_RETURN);
			Func<UhdRun, bool> playing = r =>
			{
				var video = r.Scene<VideoScene>();
				// Updated on every frame until the video plays, so started ends up as the time of
				// the first playing frame.
				player = video == null ? null : (VideoPlayer)typeof(VideoScene).GetField("player", Private).GetValue(video);
				started = r.Time;
				return player != null && player.State == VideoState.Playing;
			};
			Func<UhdRun, bool> intro = r => r.Scene<Intermission>() != null;
			Run(null, toVideo, r => r.Scene<MapSelect>() != null && r.Press(K.SDLK_RETURN), playing, intro,
				Check(r =>
				{
					Assert.Equal(TimeSpan.FromSeconds(3), player.Duration);
					Assert.Equal(VideoState.Complete, player.State);
					// The 3-second video ran out by itself, which is why the tolerance is 2.9 to 4
					// seconds.
					Assert.InRange((r.Time - started).TotalSeconds, 2.9, 4);
					Assert.Equal(Story.Text["intro"], typeof(Intermission).GetField("story", Private).GetValue(r.Scene<Intermission>()));
				}));

			// Pressing x once playback has started should skip the video within a second.
			Run(null, toVideo, r => r.Scene<MapSelect>() != null && r.Press(K.SDLK_RETURN), playing, Keys(K.SDLK_x), intro,
				Check(r => Assert.InRange((r.Time - started).TotalSeconds, 0, 1)));
		}

		[Fact]
		public void OptionsSetVolumesScaleAndResolutionClearTheSaveDataAndAreSaved()
		{
			// Set inside a step from OutputPath so the files can still be read after the run has
			// ended.
			var folder = "";
			Run("{\"language\":\"English\",\"floor2Unlock\":true,\"floor3Unlock\":false,\"floor4Unlock\":false,\"floor5Unlock\":false,\"unlockedMaps\":[\"1-2\"]}",
				r => r.Scene<Title>() != null && Enumerable.Range(0, 6).All(i => r.Press(K.SDLK_DOWN)) && r.Press(K.SDLK_RETURN),
				r => r.Scene<Options>() != null,
				Check(r => System.IO.File.WriteAllText((folder = LD32.Program.OutputPath) + "Content/Temp/left.tmp", "")),
				// Music up, sound down, scale 1, the next resolution, then clear data (moving to OK), Apply.
				Keys(K.SDLK_RIGHT, K.SDLK_DOWN, K.SDLK_LEFT, K.SDLK_DOWN, K.SDLK_RIGHT, K.SDLK_DOWN, K.SDLK_RIGHT),
				Keys(K.SDLK_DOWN, K.SDLK_DOWN, K.SDLK_DOWN, K.SDLK_RETURN, K.SDLK_LEFT, K.SDLK_RETURN, K.SDLK_DOWN, K.SDLK_RETURN),
				r => r.Width == 1280,
				Keys(K.SDLK_DOWN, K.SDLK_RETURN), r => r.Scene<Title>() != null);

			// The keys left music at 6, sound at 6, scale 1 and resolution 1280x720.
			Assert.Equal("{\"musicVolume\":6,\"soundVolume\":6,\"inGameScale\":1,\"screenState\":0,\"resolution\":\"1280x720\"}", System.IO.File.ReadAllText(folder + "system.json"));
			Assert.Contains("\"floor2Unlock\":false", System.IO.File.ReadAllText(folder + "persistent.json"));
			Assert.Contains("\"unlockedMaps\":[]", System.IO.File.ReadAllText(folder + "persistent.json"));
			// Temporary files go at the exit.
			Assert.Empty(Directory.GetFiles(folder + "Content/Temp"));
		}

		[Fact]
		public void OptionsWrittenAreReadBackAtTheNextStart()
		{
			// Calls the setters directly instead of using the menu; the last step waits until the
			// window is 800 wide.
			Run(null, r => r.Scene<Title>() != null, Check(r =>
			{
				r.Game.SetMusicVolume(3);
				r.Game.SetSFXVolume(4);
				r.Game.SetScale(2);
				r.Game.SetResolution("800x480", ScreenState.Windowed);
				LD32.Localization.ApplyLanguage("日本語");
			}), r => r.Width == 800);
			// Same storage folder as the run before, so the saved settings are read back.
			RunAgain(r => r.Scene<Title>() != null && r.Width == 800, Check(r =>
			{
				Assert.Equal(new[] { 0.15, 0.4 }, new[] { r.Music.Volume, r.SFX.Volume });
				Assert.Equal(new[] { 2, 480 }, new[] { r.Game.GetScale(), r.Height });
				Assert.Equal("日本語", LD32.Localization.CurrentLanguage.Name);
				// Localization is static and kept across runs, so the language is set back for the
				// tests that follow.
				LD32.Localization.ApplyLanguage("English");
			}));
		}

		[Fact]
		public void TheLanguageOfTheOptionsChangesTextsStoryMapNamesAndFont()
		{
			Run(null, r => r.Scene<Title>() != null && Enumerable.Range(0, 6).All(i => r.Press(K.SDLK_DOWN)) && r.Press(K.SDLK_RETURN),
				r => r.Scene<Options>() != null, Keys(K.SDLK_DOWN, K.SDLK_DOWN, K.SDLK_DOWN, K.SDLK_DOWN, K.SDLK_DOWN, K.SDLK_RIGHT),
				Check(r =>
				{
					// Five downs and a right changed the language; the menu text, the story and
					// the map name all follow it.
					Assert.Equal(new[] { "戻る", "1階：ホール。", "はじめの一歩" }, new[] { Options.BackText, Story.Text["1-1"][0], LD32.Localization.LocalizeMapName("1-1", null) });
					Assert.Same(r.Content.LoadFont("JKG-M_3.ttf"), r.Font);
				}),
				Keys(K.SDLK_DOWN, K.SDLK_DOWN, K.SDLK_DOWN, K.SDLK_RETURN), r => r.Scene<Title>() != null,
				Check(r =>
				{
					Assert.Contains("\"language\":\"日本語\"", System.IO.File.ReadAllText(LD32.Program.OutputPath + "persistent.json"));
					// A name no language has changes nothing; English brings its texts back.
					LD32.Localization.ApplyLanguage("Klingon");
					Assert.Equal("戻る", Options.BackText);
					LD32.Localization.ApplyLanguage("English");
					Assert.Equal(new[] { "Back", "Floor 1: the hall.", "First Steps" }, new[] { Options.BackText, Story.Text["1-1"][0], LD32.Localization.LocalizeMapName("1-1", null) });
					Assert.Same(r.Content.LoadFont("GOHAN___.TTF"), r.Font);
				}));
		}

		[Fact]
		public void ACustomPackIsFoundPlayedWithItsOwnContentAndItsLevelsOpenOneByOne()
		{
			// Reads the pack list that CustomMapSelect keeps in a non-public field.
			Func<UhdRun, List<MapInfo>> maps = r => (List<MapInfo>)typeof(CustomMapSelect).GetField("maps", Private).GetValue(r.Scene<CustomMapSelect>());
			Func<UhdRun, bool> customMaps = r => r.Scene<Title>() != null && Enumerable.Range(0, 5).All(i => r.Press(K.SDLK_DOWN)) && r.Press(K.SDLK_RETURN);
			// The pack search follows the current directory: first the storage folder with no
			// Maps, then the game's folder holding the pack.
			Run(null,
				// No Maps folder in the storage folder: no maps found.
				r => (Environment.CurrentDirectory = LD32.Program.OutputPath) != null, customMaps,
				r => r.Scene<CustomMapSelect>() != null, Check(r => Assert.Empty(maps(r))), Keys(K.SDLK_ESCAPE),
				r => (Environment.CurrentDirectory = ProgramFolder) != null, customMaps,
				r => r.Scene<CustomMapSelect>() != null,
				Check(r => Assert.Equal("Placeholder Pack (placeholder.zip), by the build: 2 levels", maps(r).Single().ToString())),
				Keys(K.SDLK_RETURN), r => r.Scene<MapSelect>() != null,
				Check(r =>
				{
					var select = r.Scene<MapSelect>();
					// In the pack only its first level starts open.
					Assert.Equal(new[] { true, false }, select.Levels.Select(l => l.Unlocked));
					Assert.Equal(Direction.DirRight, Maps.CurrentTileDefs.GetTileDef(2).PushDirection);
					// The pack's tile.png stands in for the game's; the textures it lacks are the game's.
					Assert.NotSame(r.Content.LoadTexture("tile.png"), select.Content.LoadTexture("tile.png"));
					Assert.Same(r.Content.LoadTexture("player.png"), select.Content.LoadTexture("player.png"));
				}),
				Keys(K.SDLK_RETURN),
				// The pack's stream carries Bea with the key to the door.
				Key(K.SDLK_RIGHT), r => r.Scene<LevelScene>().Finished,
				Check(r => Assert.Contains("\"unlockedMaps\":[\"placeholder.zip|2.json\"]", System.IO.File.ReadAllText(LD32.Program.OutputPath + "persistent.json"))),
				r => r.Scene<Hud>().PressAnyKey && r.Press(K.SDLK_SPACE),
				r => r.Scene<LevelScene>() != null && r.Scene<LevelScene>().Level.Name == "Second Room");
		}

		[Fact]
		public void TheCommandLineChoosesAMapOrASceneOpensTheFloorsAndACrashIsLogged()
		{
			// Added to folders so Dispose deletes it along with the game's storage inside it.
			var config = Path.Combine(Path.GetTempPath(), "uhd-" + Guid.NewGuid().ToString("N"));
			folders.Add(config);
			var storage = Path.Combine(config, "Ultra Hat Dimension") + Path.DirectorySeparatorChar;
			Func<string, Process> start = args =>
			{
				var info = new ProcessStartInfo("mono", "LD32.exe " + args) { WorkingDirectory = ProgramFolder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
				// The game puts its storage in this folder's "Ultra Hat Dimension" directory.
				info.EnvironmentVariables["XDG_CONFIG_HOME"] = config;
				return Process.Start(info);
			};

			// tiledefs.json is no map: making its level fails.
			using (var game = start("-map tiledefs"))
			{
				// Read to the end before waiting for exit, so a full output pipe cannot stall the
				// game.
				var output = game.StandardOutput.ReadToEnd();
				game.WaitForExit();
				Assert.NotEqual(0, game.ExitCode);
				// The console shows what run.log holds.
				Assert.Equal(System.IO.File.ReadAllText(storage + "run.log"), output);
			}
			Assert.Contains("Command line arguments: -map tiledefs", System.IO.File.ReadAllText(storage + "run.log"));
			Assert.Contains("NullReferenceException", System.IO.File.ReadAllText(storage + "crash.log"));

			// Deleted so the -debug run can show that it writes no crash.log.
			System.IO.File.Delete(storage + "crash.log");
			using (var game = start("-map tiledefs -debug"))
			{
				// With -debug the exception goes to standard error instead of crash.log.
				Assert.Contains("NullReferenceException", game.StandardError.ReadToEnd());
				game.WaitForExit();
			}
			Assert.False(System.IO.File.Exists(storage + "crash.log"));

			using (var game = start("-skip 2-2"))
			{
				// Polls run.log every 200 ms for up to 30 seconds, then stops the game whether the
				// line has appeared or not.
				var until = DateTime.Now.AddSeconds(30);
				while (!System.IO.File.ReadAllText(storage + "run.log").Contains("Starting 2-2 intermission") && DateTime.Now < until)
					System.Threading.Thread.Sleep(200);
				game.Kill();
				game.WaitForExit();
			}
			Assert.Contains("Starting 2-2 intermission", System.IO.File.ReadAllText(storage + "run.log"));

			// Opens every floor; four downs on the title then pick floor 5.
			LD32.Program.UnlockAll = true;
			// Every floor opens and lists its own stages only.
			Run(null, r => r.Scene<Title>() != null && Enumerable.Range(0, 4).All(i => r.Press(K.SDLK_DOWN)) && r.Press(K.SDLK_RETURN),
				r => r.Scene<MapSelect>() != null, Check(r => Assert.Equal(new[] { "5-1", "5-2" }, r.Scene<MapSelect>().Levels.Select(l => l.Stage))));
		}

		[Fact]
		public void AnUnknownMapOnTheCommandLineLeavesTheGameAtTheTitle()
		{
			// A map path that does not exist; the game is expected to clear it and stay at the
			// title.
			LD32.Program.MapArgument = "Content\\nosuchmap.json";
			Run(null, r => r.Game != null, Check(r =>
			{
				Assert.Null(LD32.Program.MapArgument);
				Assert.Null(r.Scene<LevelScene>());
			}), r => r.Scene<Title>() != null);
		}
	}
}
