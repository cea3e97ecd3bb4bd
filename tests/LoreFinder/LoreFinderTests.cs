/*
 * These xUnit tests drive the LoreFinder game through LoreRun: each test hands over a script whose
 * yielded numbers are frames to wait, and the script reads the game state, window pixels and the
 * static Core state along the way. Results go into locals or a log list and are asserted only
 * after Run returns and the window has closed. RunInGodMode and Until wrap the scripts. The
 * map-reading and lore tests call game types directly. The last test grades one pixel through the
 * colour-correction effect with OneFrame instead of running the game. The Window collection keeps
 * these tests from running in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brivizo.Audio;
using Brivizo.Tests.Engine;
using LoreFinder;
using LoreFinder.Entities;
using LoreFinder.Graphics;
using LoreFinder.Maps;
using LoreFinderInterface;
using Xunit;
using K = SDL2.SDL.SDL_Keycode;

namespace Brivizo.Tests.LoreFinderGame
{
	/// <summary>
	/// The game as its program runs it, from the first room on: its jobs, then the rules under them.
	/// </summary>
	[Collection("Window")]
	public class LoreFinderTests
	{
		/// <summary>
		/// Runs a script with enemies unable to kill the player.
		/// </summary>
		static void RunInGodMode(Func<LoreRun, IEnumerable<int>> script)
		{
			// GodMode is static, so the finally resets it even when the script throws, and later
			// tests in the collection run with enemies that can kill.
			Core.GodMode = true;
			try
			{
				LoreRun.Run(script);
			}
			finally
			{
				Core.GodMode = false;
			}
		}

		/// <summary>
		/// Tests the condition before each yield, so a condition already true yields nothing and
		/// the caller carries on in the same frame. The default cap of 1200 frames is 20 s of game
		/// time at LoreRun's 60 frames per second.
		/// </summary>
		static IEnumerable<int> Until(Func<bool> condition, int frames = 1200)
		{
			for (int i = 0; i < frames && !condition(); i++)
				yield return 1;
		}

		/// <summary>
		/// Allows 3 per channel on red, green and blue and ignores alpha, leaving room for rounding
		/// in the table lookup.
		/// </summary>
		static bool Near(Color a, Color b)
		{
			return Math.Abs(a.R - b.R) <= 3 && Math.Abs(a.G - b.G) <= 3 && Math.Abs(a.B - b.B) <= 3;
		}

		[Fact]
		public void StartLoadsEverythingAndShowsTheFirstRoomWithTheHud()
		{
			// Each default is the opposite of what its assert expects, so a script that never
			// reaches its reads fails.
			Color hud = Color.Black, sky = Color.White, floor = Color.Black;
			Map room = null;
			object gui = null;
			LoreRun.Run(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				// LoreRun waits the yielded count minus one more render, so the reads come one
				// frame later, with the room and HUD drawn.
				yield return 2;
				room = run.Game.Map;
				gui = run.Gui.Gui;
				// Window pixels in the 416x240 window, counted from the top left: x 208 is the
				// middle column, y 20 the HUD row, y 120 the sky and y 216 the floor.
				hud = run.Pixel(208, 20);
				sky = run.Pixel(208, 120);
				floor = run.Pixel(208, 216);
			}

			// The map grid is indexed [x, y] like MapPos, so the first room is column 0, row 1.
			Assert.Same(Assets.Maps[0, 1], room);
			Assert.Equal(17, Assets.Maps.Cast<Map>().Count(m => m != null && m.Loaded));
			// Positions are in tiles; row 13 stands on the floor.
			Assert.Equal(new Vector2(2, 13), room.Entities.Single(e => e.IsPlayerControlled).Position);
			// The HUD is the plug-in's [GuiEntryPoint] GUI: its hearts over the scene.
			Assert.IsType<LoreFinderGui.Manager>(gui);
			Assert.Equal(Color.White, hud);
			Assert.True(sky.R < 40 && sky.B < 60, sky.ToString());
			Assert.True(floor.R > 200, floor.ToString());
		}

		[Fact]
		public void PlayerWalksWhileAKeyIsHeldJumpsDropsThroughPlatformsAndShoots()
		{
			var log = new List<string>();
			LoreRun.Run(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				var p = run.Player;
				// Only the player picks the pistol up.
				var pistol = run.Game.Map.Entities.OfType<Pistol>().Single();
				// Hitting the pistol with a bullet must not hand it over: the first log entry
				// expects False.
				pistol.CollidedWidth(run.Game.Map, new Bullet(pistol.Position, false));
				log.Add("taken by a bullet " + Core.Player.Flags.Contains(PlayerFlags.Pistol));
				foreach (var f in run.Walk(K.SDLK_d, () => Core.Player.Flags.Contains(PlayerFlags.Pistol), 60)) yield return f;
				log.Add("pistol at " + (p.X > 4));
				// After Walk releases the key, X must not change over the next 20 frames.
				double x = p.X;
				yield return 20;
				log.Add("stopped " + (p.X == x));
				foreach (var f in run.Walk(K.SDLK_d, () => p.X >= 7, 60)) yield return f;
				// The condition never holds, so UP is held for all 20 frames; 40 more frames let
				// the player land on the platform tile at row 11.
				foreach (var f in run.Hold(K.SDLK_UP, () => false, 20)) yield return f;
				yield return 40;
				log.Add("on the platform " + (p.Y == 11 && p.OnGround));
				// Holding S drops through the platform back to floor row 13.
				foreach (var f in run.Hold(K.SDLK_s, () => false, 10)) yield return f;
				yield return 40;
				log.Add("dropped " + (p.Y == 13 && p.OnGround));
				// Space is down for one frame only, so exactly one bullet must exist, or Single
				// throws.
				foreach (var f in run.Hold(K.SDLK_SPACE, () => false, 1)) yield return f;
				var bullet = run.Game.Map.Entities.OfType<Bullet>().Single();
				x = bullet.X;
				yield return 5;
				log.Add("shot " + (bullet.X > x + 1));
			}

			Assert.Equal(new[] { "taken by a bullet False", "pistol at True", "stopped True", "on the platform True", "dropped True", "shot True" }, log);
		}

		[Fact]
		public void RoomsChangeAtTheEdgesAndAPitRespawnsAtTheCheckpoint()
		{
			var rooms = new List<string>();
			Vector2 checkPoint = Vector2.Zero, respawn = Vector2.Zero, arrival = Vector2.Zero;
			LoreRun.Run(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				var game = run.Game;
				// Lore on the way sets a checkpoint; the pit leads through two shafts into nothing.
				foreach (var f in run.Walk(K.SDLK_d, () => game.Corruption == 1)) yield return f;
				foreach (var f in Until(() => !game.Paused)) yield return f;
				checkPoint = Core.Player.CheckPoint.PlayerPos;
				// Y above 13.5 means the player has fallen below the floor row into the pit.
				foreach (var f in run.Walk(K.SDLK_d, () => run.Player.Y > 13.5)) yield return f;
				foreach (var f in Until(() => rooms.Contains("0-3") && game.MapPos.Y == 1 && !game.Paused))
				{
					// A room is appended only when it differs from the last entry, so the list
					// holds 0-1, 0-2, 0-3 and then 0-1 again after the respawn.
					if (rooms.LastOrDefault() != game.MapPos.X + "-" + game.MapPos.Y)
						rooms.Add(game.MapPos.X + "-" + game.MapPos.Y);
					yield return f;
				}
				respawn = run.Player.Position;

				// Over the pit, and out to the right.
				foreach (var f in run.Walk(K.SDLK_d, () => run.Player.X > 12.6)) yield return f;
				// D stays down across Hold so the jump carries the player right over the pit.
				run.Key(K.SDLK_d, true);
				foreach (var f in run.Hold(K.SDLK_UP, () => false, 20)) yield return f;
				foreach (var f in run.Walk(K.SDLK_d, () => game.MapPos.X == 1)) yield return f;
				// Added by hand, since the recording loop ended at the respawn.
				rooms.Add(game.MapPos.X + "-" + game.MapPos.Y);
				arrival = run.Player.Position;
			}

			Assert.Equal(new[] { "0-1", "0-2", "0-3", "0-1", "1-1" }, rooms);
			Assert.Equal(checkPoint, respawn);
			Assert.Equal(new Vector2(0.7, 13), arrival);
		}

		[Fact]
		public void LoreRaisesTheCorruptionWithFlashMusicLayersTablesAbilitiesCultistsAndAcid()
		{
			var log = new List<string>();
			RunInGodMode(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				var game = run.Game;
				// Tile centres at 16 px a tile: (4, 3) is pixel (72, 56) on the layer shown at
				// corruption 0, and (13, 3) is pixel (216, 56) on the one shown from corruption 1.
				Func<Color> clean = () => run.Pixel(4 * 16 + 8, 3 * 16 + 8), corrupted = () => run.Pixel(13 * 16 + 8, 3 * 16 + 8);
				log.Add("layers " + (clean().R > 150) + " " + (corrupted().R < 60));
				double flash = 0;
				run.Key(K.SDLK_d, true);
				foreach (var f in Until(() => game.Corruption == 1))
				{
					// The flash fades, so its peak over the frames is kept and checked against
					// 0.9.
					flash = Math.Max(flash, game.FlashAlpha);
					yield return f;
				}
				run.Key(K.SDLK_d, false);
				foreach (var f in Until(() => !game.Paused)) yield return f;
				log.Add("flash " + (flash > 0.9) + " " + (game.FlashColor == Color.White));
				log.Add("layers " + (clean().R < 60) + " " + (corrupted().R > 150));
				log.Add("table " + (game.RgbTable == Assets.Get<Texture>(AssetType.LUT1)) + " music " + (Core.Music == run.Content.Load<Music>("bgm1")));

				// Lore 2 in the next room gives the fireball, and mana on the HUD; its pool is acid now.
				foreach (var f in run.Walk(K.SDLK_d, () => run.Player.X > 12.6)) yield return f;
				run.Key(K.SDLK_d, true);
				foreach (var f in run.Hold(K.SDLK_UP, () => false, 20)) yield return f;
				foreach (var f in run.Walk(K.SDLK_d, () => game.Corruption == 2)) yield return f;
				foreach (var f in Until(() => !game.Paused)) yield return f;
				yield return 2;
				// Pixel (366, 20) in the HUD row is where the mana bar must show white once the
				// fireball is unlocked.
				log.Add("mana bar " + (run.Pixel(366, 20) == Color.White) + " " + string.Join("+", Core.Player.Flags));
				// One frame of LSHIFT must cast a single fireball, leaving mana at 0.7.
				foreach (var f in run.Hold(K.SDLK_LSHIFT, () => false, 1)) yield return f;
				log.Add("cast " + game.Map.Entities.OfType<Fireball>().Count() + " " + Core.Player.Mana.ToString("0.0"));
				// God mode keeps the player alive while the acid pool takes HP.
				int hp = run.Player.HP;
				foreach (var f in run.Walk(K.SDLK_d, () => run.Player.X > 12)) yield return f;
				log.Add("acid " + (run.Player.HP < hp));

				// Lore 3 on, down into a room whose cultist comes back turned.
				foreach (var f in run.Walk(K.SDLK_d, () => game.MapPos.Y == 2 && !game.Paused)) yield return f;
				log.Add(string.Join("+", Core.Player.Flags) + " " + string.Join(",", game.Map.Entities.OfType<Cultist>().Select(c => c.Animator.Atlas.Name)));
			}

			Assert.Equal(new[] {
				"layers True True",
				"flash True True",
				"layers True True",
				"table True music True",
				"mana bar True Pistol+Fireball",
				"cast 1 0.7",
				"acid True",
				"Pistol+Fireball+StoneSkin turned",
			}, log);
		}

		[Fact]
		public void LibraryBossTeleportsCastsAndOpensItsDoorsWhenBeaten()
		{
			var log = new List<string>();
			var spots = new HashSet<double>();
			RunInGodMode(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				var game = run.Game;
				// Starts with the pistol in room (1, 3) and skips the earlier rooms; one frame
				// applies the move.
				Core.Player.Flags.Add(PlayerFlags.Pistol);
				game.SetMapAndPos(new Point(1, 3), new Vector2(6, 13));
				yield return 1;
				foreach (var f in run.Walk(K.SDLK_a, () => game.MapPos.Y == 4 && !game.Paused)) yield return f;
				var boss = game.Map.Entities.OfType<Cultist>().Single();
				var doors = game.Map.Entities.OfType<Door>().ToList();
				log.Add("entered " + boss.IsFriendly + " " + string.Join(",", doors.Select(d => d.IsOpen)));

				// The first door starts the cutscene: in, doors shut, the cultist turns.
				foreach (var f in run.Walk(K.SDLK_d, () => game.Paused)) yield return f;
				foreach (var f in Until(() => !game.Paused)) yield return f;
				log.Add("cutscene " + (run.Player.X > 22.5) + " " + string.Join(",", doors.Select(d => d.IsOpen)) + " " + boss.Animator.Atlas.Name + " " + boss.IsHostile);

				// Hidden, then out at a teleport spot, casting.
				bool hidden = false, teleported = false, cast = false;
				foreach (var f in Until(() => teleported && cast, 900))
				{
					hidden |= boss.Invisible;
					if (hidden && !boss.Invisible)
					{
						teleported = true;
						spots.Add(boss.X);
					}
					cast |= game.Map.Entities.OfType<Fireball>().Any(b => b.IsHostile);
					yield return f;
				}
				log.Add("teleported " + teleported + " cast " + cast);

				// Nearly beaten, and shot.
				boss.HP = 3;
				foreach (var f in run.Hold(K.SDLK_a, () => false, 1)) yield return f;
				foreach (var f in run.Hold(K.SDLK_SPACE, () => boss.HP == 0, 3600)) yield return f;
				// Two more frames let both doors open.
				yield return 2;
				log.Add("beaten " + string.Join(",", doors.Select(d => d.IsOpen)));
			}

			Assert.Equal(new[] { "entered True True,False", "cutscene True False,False turned True", "teleported True cast True", "beaten True,True" }, log);
			Assert.Subset(new HashSet<double> { 9.5, 14.5, 19.5 }, spots);
		}

		[Fact]
		public void OrbEndsTheGame()
		{
			string look = null;
			Music bgm5 = null;
			RunInGodMode(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				var game = run.Game;
				// Starts next to the orb in room (2, 4).
				game.SetMapAndPos(new Point(2, 4), new Vector2(4, 13));
				yield return 1;
				foreach (var f in run.Walk(K.SDLK_d, () => game.Paused)) yield return f;
				// Waits until the screen is fully black, for at most 900 frames.
				foreach (var f in Until(() => game.FlashColor == Color.Black && game.FlashAlpha == 1, 900)) yield return f;
				look = run.Player.Animator.Atlas.Name;
				bgm5 = run.Content.Load<Music>("bgm5");
			}

			// Core.Player still points at the finished game, because only the next run's Init
			// clears it.
			var scene = Core.Player.Game;
			Assert.Equal(6, scene.Corruption);
			Assert.Equal("turned", look);
			Assert.Equal(Color.Black, scene.FlashColor);
			Assert.Equal(1, scene.FlashAlpha);
			Assert.Same(bgm5, Core.Music);
		}

		[Fact]
		public void PostProcessingDarkensTheEdgesAndDrawsTheHudLast()
		{
			Color middle = Color.Black, corner = Color.Black, hud = Color.Black, beside = Color.Black;
			LoreRun.Run(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				yield return 2;
				// The floor under the middle and in the corner; the hearts and the wall the same way
				// from the middle.
				middle = run.Pixel(208, 232);
				corner = run.Pixel(2, 232);
				hud = run.Pixel(208, 10);
				beside = run.Pixel(8, 120);
			}

			Assert.True(middle.R > corner.R + 20, middle + " " + corner);
			Assert.Equal(Color.White, hud);
			Assert.True(beside.R < 250, beside.ToString());
		}

		[Fact]
		public void RoomIsReadFromTiledJsonWithItsBlockingAndPlatformLayers()
		{
			// The script ends after one frame; the run only loads the assets.
			LoreRun.Run(run => new[] { 1 });

			var room = Assets.Maps[0, 1];
			Assert.Equal(26, room.Width);
			// The floor and the platform both block, and only IsPlatform tells them apart.
			Assert.True(room.TileBlocks(0, 13));
			Assert.False(room.TileBlocks(14, 13));
			Assert.True(room.TileBlocks(6, 11));
			Assert.True(room.IsPlatform(6, 11));
			Assert.False(room.IsPlatform(0, 13));
			// Takes the smaller of each decorative layer's two corruption bounds, giving 0 and 1
			// in file order.
			Assert.Equal(new[] { 0, 1 }, room.Layers.Where(l => !l.Blocks && !l.Platforms).Select(l => Math.Min(l.CorruptionGreaterEquals, l.CorruptionLessEquals)));
			Assert.Equal(1, room.Entities.OfType<Lore>().Single().Index);

			var library = Assets.Maps[1, 4];
			Assert.Equal(new[] { new Point(9, 12), new Point(14, 8), new Point(19, 12) }, library.TeleportLocations);
			// The way in starts the boss; the way out is only opened by his fall.
			Assert.Equal(new[] { true, false }, library.Entities.OfType<Door>().Select(d => d.BossDoor));
			Assert.Equal(35, library.Entities.OfType<Cultist>().Single().HP);
		}

		[Fact]
		public void LoreRaisesTheCorruptionToItsIndexOnlyAndUnlocksItsOwnFlag()
		{
			var log = new List<string>();
			LoreRun.Run(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				var game = run.Game;
				foreach (var index in new[] { 5, 2, 1 })
				{
					// A new Lore is collided with directly. After index 5, corruption stays 5 for
					// the lower indices 2 and 1, while index 2 still adds Fireball.
					new Lore(null, "{\"index\": " + index + "}", new Rectangle(20, 12, 1, 1)).CollidedWidth(game.Map, run.Player);
					foreach (var f in Until(() => !game.Paused)) yield return f;
					log.Add(game.Corruption + " " + string.Join("+", Core.Player.Flags));
				}
			}

			Assert.Equal(new[] { "5 DimensionalDoor", "5 DimensionalDoor+Fireball", "5 DimensionalDoor+Fireball" }, log);
		}

		[Fact]
		public void CheckPointRestoresThePlaceTheFlagsAndThePersistentEntities()
		{
			var log = new List<string>();
			LoreRun.Run(run => Frames(run));
			IEnumerable<int> Frames(LoreRun run)
			{
				var game = run.Game;
				foreach (var f in run.Walk(K.SDLK_d, () => Core.Player.Flags.Contains(PlayerFlags.Pistol), 60)) yield return f;
				yield return 1;
				log.Add(game.Map.Entities.OfType<Pistol>().Count() + " " + string.Join("+", Core.Player.Flags));
				// Restoring brings the pistol back, empties the flags (hence the two spaces in "1
				// ") and puts the player at (2, 13).
				Core.Player.RestoreCheckPoint();
				foreach (var f in Until(() => !game.Paused)) yield return f;
				log.Add(game.Map.Entities.OfType<Pistol>().Count() + " " + string.Join("+", Core.Player.Flags) + " " + run.Player.Position);
			}

			Assert.Equal(new[] { "0 Pistol", "1  " + new Vector2(2, 13) }, log);
		}

		[Fact]
		public void MapObjectOfUnknownOrMissingTypeFailsAsEntityLoadException()
		{
			// A 1x1 Tiled map whose only layer is an object group holding the given object.
			Func<string, string> map = obj => "{\"width\": 1, \"height\": 1, \"tilesets\": [], \"layers\": [{\"type\": \"objectgroup\", \"objects\": [" + obj + "]}]}";

			var e = Assert.Throws<EntityLoadException>(() => TiledMapReader.LoadFromJson(map("{\"name\": \"Smaug\", \"type\": \"Dragon\", \"x\": 0, \"y\": 0, \"width\": 16, \"height\": 16}")));
			// The type is lowercased in the message, while the name is kept as written.
			Assert.Equal("Unknown map entity of type 'dragon' in map. Name was 'Smaug'.", e.Message);
			e = Assert.Throws<EntityLoadException>(() => TiledMapReader.LoadFromJson(map("{\"x\": 0, \"y\": 0, \"width\": 16, \"height\": 16}")));
			Assert.Equal("Missing type attribute in entity.", e.Message);
		}

		/// <summary>
		/// The program's colour correction through a table that turns red around.
		/// </summary>
		[Fact]
		public void ColourCorrectionLooksEachColourUpInTheTable()
		{
			Color graded = Color.Black;
			OneFrame.Run(device =>
			{
				var content = new ContentManager(device, Path.Combine(LoreRun.ProgramFolder, "Content"));
				var effect = content.Load<Effect>("colorcorrection.json");
				// The effect loads through the file queue, so the queue is pumped until it is
				// ready.
				while (!effect.Loaded)
				{
					File.EmptyQueue();
					File.Update();
					Thread.Sleep(1);
				}
				// Sixteen 16x16 slices: x % 16 picks red, y picks green and x / 16 picks blue, in
				// steps of 17 (255 / 15). Red is stored reversed as 255 - r * 17.
				var table = new CanvasPixelData(256, 16);
				for (int x = 0; x < 256; x++)
					for (int y = 0; y < 16; y++)
					{
						table[x, y, 0] = (byte)(255 - x % 16 * 17);
						table[x, y, 1] = (byte)(y * 17);
						table[x, y, 2] = (byte)(x / 16 * 17);
						table[x, y, 3] = 255;
					}
				var pixel = new CanvasPixelData(1, 1);
				// Traced: red 200 comes back as 255 - 200 = 55, green 100 and blue 50 stay, which
				// is the colour asserted below.
				pixel[0, 0, 0] = 200;
				pixel[0, 0, 1] = 100;
				pixel[0, 0, 2] = 50;
				pixel[0, 0, 3] = 255;
				var target = new RenderTarget(4, 4, false);
				using (device.SetRenderTarget(target, true))
				{
					var batch = new SpriteBatch(device);
					// The table goes to sampler 1 as rgbTable; size tells the shader there are 16
					// steps per channel.
					effect.SetSampler(1, Texture(table), "rgbTable", wrap: TextureWrap.Repeat);
					effect["size"].SetValue(16f);
					batch.CurrentProgram = "default";
					batch.Begin(BatchSortMode.Deferred, TextureFilter.Nearest, TextureWrap.Clamp, effect);
					// The 1x1 texture is stretched over the 4x4 target, and pixel (1, 1) of the
					// 4-wide readback is taken.
					batch.Draw(Texture(pixel), new RectangleF(0, 0, 4, 4), HdrColor.White);
					batch.End();
					graded = OneFrame.Pixel(OneFrame.ReadPixels(target), 4, 1, 1);
				}
			});

			Assert.True(Near(new Color(55, 100, 50), graded), graded.ToString());
		}

		/// <summary>
		/// Copies the pixel data onto a canvas of its size and wraps that as a texture.
		/// </summary>
		static Texture Texture(CanvasPixelData pixels)
		{
			var canvas = new Canvas(pixels.Width, pixels.Height);
			canvas.SetPixelData(pixels);
			return new Texture(canvas);
		}
	}
}
