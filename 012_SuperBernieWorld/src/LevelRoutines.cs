/*
 * Scripts two end-of-level sequences as coroutines that yield once per frame. One is a lever scene
 * in which the boss drops through a drawbridge removed tile column by tile column. The other is a
 * flag scene that ends with a bus crossing. Both stop the music and the player's fist, make the
 * player unkillable, walk him right at half speed with victory music, then turn the remaining
 * votes and score into game.LevelEndVotes before finishing. The yielded value stays 1 during the
 * scene, falls toward 0 at the end and is 0 last. Waits measure real time, while the drawbridge
 * and bus steps measure game time.
 */
using Coroutines;
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;
using Brivizo.Tweening;

namespace SuperBernieWorld
{
	public static class LeverEndScene
	{
		/// <summary>
		/// Clears rose projectiles, pans the camera right and types out the boss's line a character
		/// at a time. It then walks the player right until his collision box passes the lever's
		/// column. It leaves ScrollOverride on and CheetoDialogue cleared.
		/// </summary>
		static IEnumerable<double> TrumpCutscene(Bernie player, MapInstance map, Game game, IBoss boss, GameRenderer renderer)
		{
			foreach (var ent in map.Entities)
			{
				if (ent is RoseProjectile) ((RoseProjectile)ent).Die();
			}

			// Cheeto says his piece
			var cheeto = (Cheeto)boss;
			// Both ends of the pan are clamped to the map width, so near the right edge the pan
			// moves less than 1000.
			var baseScroll = renderer.ClampScroll(renderer.Scroll, renderer.GetClampWidth(map));
			var targetScroll = renderer.ClampScroll(renderer.Scroll + 1000, renderer.GetClampWidth(map));
			renderer.ScrollOverride = true;
			map.Lever.Activate();
			var tween = Tween.Double().From(0).To(1).Duration(1.25)
				.OnTick(v => renderer.Scroll = Calc.Floor(Calc.Lerp(baseScroll, targetScroll, v)))
				.Start();
			while (tween.State != TweenState.Stopped) yield return 1;
			var startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(2)) yield return 1;
			var frameStartTime = Time.Game;
			// The power-down frame advances three units per second of game time from this moment.
			cheeto.TextureOverride = () => cheeto.Sprite.GetPowerDown((Time.Game - frameStartTime).TotalSeconds * 3);
			var font = Core.MainFont;
			var text = "Please don't kick me out of the White House! How will I make money if I'm not president??";
			TimeSpan accumulator = TimeSpan.Zero;
			// 1/30 s per character. At 60 fps that is about one character every second frame.
			TimeSpan textSpeed = TimeSpan.FromSeconds(1.0 / 30.0);
			game.CheetoDialogueLen = 0;
			game.CheetoDialogue = text;
			while (game.CheetoDialogueLen < text.Length)
			{
				var sfx = false;
				accumulator += Time.RealElapsed;
				// The inner loop catches up after a long frame, so a 0.1 s frame adds three
				// characters. The sfx flag allows at most one chat sound per frame, played when
				// the count reaches a multiple of 3.
				while (accumulator >= textSpeed)
				{
					game.CheetoDialogueLen++;
					accumulator -= textSpeed;
					if (!sfx && (game.CheetoDialogueLen % 3) == 0)
					{
						Audio.PlaySound(AssetType.SfxChat, 1, 1.15);
						sfx = true;
					}
				}
				yield return 1;
			}
			game.CheetoDialogueLen = text.Length;
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(3)) yield return 1;
			player.SpeedScalar = 0.5;
			while (true)
			{
				player.Move(InputDirection.Right);
				Rectangle eFixed;
				RectangleF eOrig, e;
				player.GetCollisionInfo(out eFixed, out eOrig, out e);
				// The walk stops once the right edge of the player's box passes the floored lever
				// X.
				if (e.Right > Calc.Floor(map.Lever.X))
				{
					break;
				}
				yield return 1;
			}
			game.CheetoDialogue = null;
		}

		public static IEnumerable<double> Routine(Bernie player, MapInstance map, Game game, IBoss boss, GameRenderer renderer)
		{
			// Start cutscene
			SpeedrunHelper.State.Cutscene = boss != null && boss.IsFlamingHotCheeto ? SpeedrunState.CutsceneState.TrumpChat : SpeedrunState.CutsceneState.Bernie;
			player.StopBernieFist();
			var bossEnt = boss as Entity;
			var bossAI = bossEnt != null ? bossEnt.AI as AIThrower : null;
			if (bossAI != null) bossAI.BossDefeat = true;
			Audio.Music.StopAllInstances();
			// TicksPerSecond / 60 = 10,000,000 / 60, rounded to 166,667 ticks, about 16.67 ms.
			// This is the step unit for the drawbridge and the tally rate.
			var frameTime = TimeSpan.FromTicks((long)Calc.Round(TimeSpan.TicksPerSecond / 60d));
			player.CanBeKilled = false;

			// Special Cheeto scene
			if (boss != null && boss.IsFlamingHotCheeto)
			{
				foreach (var e in TrumpCutscene(player, map, game, boss, renderer)) yield return e;
			}
			else
			{
				// For any boss other than Cheeto, the player's Y is capped at the lever's Y.
				player.Y = Math.Min(player.Y, map.Lever.Y);
			}

			// Wait until everyone has landed
			while (!player.OnGround || (bossAI != null && bossAI.Jumping))
			{
				if (bossAI != null) bossAI.Tick();
				yield return 1;
			}

			// Face left
			var startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(0.5))
			{
				player.Face(Direction.Left);
				yield return 1;
			}

			// Lever flip
			map.Lever.FlipLever();
			Audio.PlaySound(AssetType.SfxBounce, 1, 2.5);

			// Boss falls
			boss.TextureOverride = () => bossEnt.Sprite.GetFalling(0);
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(0.5)) yield return 1;

			// Remove drawbridge
			Func<int, bool> RemoveDrawbridgeTile = (int x) =>
			{
				if (x < 0) return false;
				var ret = false;
				foreach (var layer in map.Layers)
				{
					if (layer.Tiles != null && x >= layer.Area.Left && x < layer.Area.Right)
					{
						for (var y = 0; y < map.Height; y++)
						{
							var oldTile = layer.Tiles[x, y];
							if (oldTile.Tile == 133)
							{
								layer.Tiles[x, y] = default(TileID);
								ret = true;
							}
							else if (oldTile.Tile == 101)
							{
								layer.Tiles[x, y] = default(TileID);
							}
						}
					}
				}
				return ret;
			};
			// Removal starts one column left of the lever and moves left.
			var drawbridgeX = Calc.Floor(map.Lever.X) - 1;
			var elapsed = TimeSpan.Zero;
			while(true)
			{
				elapsed += Time.GameElapsed;
				const int tileCount = 8;
				// One column goes every 8 frames, about 133 ms of game time. Elapsed is reduced by
				// that amount rather than reset, so leftover time carries into the next step.
				if (elapsed >= frameTime.Multiply(tileCount))
				{
					if (!RemoveDrawbridgeTile(drawbridgeX)) break;
					drawbridgeX--;
					Audio.PlaySound(AssetType.SfxBounce, 1, 0.67);
					elapsed -= frameTime.Multiply(tileCount);
				}
				yield return 1;
			}

			// Boss reaches bottom
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1)) yield return 1;

			// Boss falls
			var fallSound = Audio.PlaySound(AssetType.SfxFlag, 1, 1);
			TimeSpan fallTime = TimeSpan.FromSeconds(1);
			var fallBaseY = bossEnt.Y;
			// The boss's Y moves from where it stands to 15 over one second.
			var tween = Tween.Double().From(0).To(1).Duration(fallTime)
				.OnTick(v => bossEnt.Y = Calc.Lerp(fallBaseY, 15, v))
				.Start();
			while (tween.State != TweenState.Stopped) yield return 1;
			fallSound.Stop();
			Audio.PlaySound(AssetType.SfxBounce, 1, 0.33);

			// Only Cheeto gets the crouching texture and the point bonus.
			if (boss.IsFlamingHotCheeto)
			{
				boss.TextureOverride = () => bossEnt.Sprite.GetCrouching(0);
				Score.Value += bossEnt.Points; // Award points for defeating Cheeto
			}

			// Pan to Bernie
			var baseScroll = renderer.ClampScroll(renderer.Scroll, renderer.GetClampWidth(map));
			var targetScroll = renderer.GetUnclampedScroll(player);
			// The Cheeto pan left ScrollOverride on. Setting it false after this pan releases the
			// camera in both paths.
			renderer.ScrollOverride = true;
			map.Lever.Activate();
			tween = Tween.Double().From(0).To(1).Duration(1.25)
				.OnTick(v => renderer.Scroll = Calc.Floor(Calc.Lerp(baseScroll, targetScroll, v)))
				.Start();
			while (tween.State != TweenState.Stopped) yield return 1;
			renderer.ScrollOverride = false;

			// 0.5s delay
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(0.5)) yield return 1;

			// Walk to victory
			player.SpeedScalar = 0.5;
			bool playedMusic = false;
			// The player walks until 10.5 units past the lever. The victory music starts once, at
			// 1 unit past.
			while (player.X < map.Lever.X + 10.5)
			{
				player.Move(InputDirection.Right);
				if (!playedMusic && player.X >= map.Lever.X + 1)
				{
					playedMusic = true;
					Audio.PlayMusic(AssetType.MusVictory, false);
				}
				yield return 1;
			}

			// Level end text
			game.ShowEndText = true;
			game.ShowDefeatText = true;
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1.5)) yield return 1; // 90 frames

			// Scoring
			TimeSpan accumulator = TimeSpan.Zero;
			Brivizo.Audio.ISoundInstance sound = null;
			game.ShowEndVotes = true; // Start votes HUD tallying
			// Each frameTime of real time moves one vote from Score.Votes to LevelEndVotes. The
			// inner check on Votes stops it from going below zero. The previous chat sound is
			// stopped, so only one plays at a time.
			while (Score.Votes > 0)
			{
				accumulator += Time.RealElapsed;
				while (accumulator >= frameTime && Score.Votes > 0)
				{
					accumulator -= frameTime;
					Score.Votes--;
					game.LevelEndVotes++;
					if (sound != null) sound.Stop();
					sound = Audio.PlaySound(AssetType.SfxChat, 0.75, 0.67);
				}
				yield return 1;
			}

			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1)) yield return 1; // 60 frames

			game.ShowEndScore = true; // Start score HUD tallying
			// The accumulator keeps the leftover from the vote tally. Each step takes 50 off the
			// score and adds a vote only if at least 50 was left. For example, 120 becomes 70
			// (+1), then 20 (+1), then 0 (+0), so a remainder under 50 gives no vote.
			while (Score.Value > 0)
			{
				accumulator += Time.RealElapsed;
				while (accumulator >= frameTime && Score.Value > 0)
				{
					accumulator -= frameTime;
					if (Score.Value >= 50)
					{
						game.LevelEndVotes += 1;
						if (sound != null) sound.Stop();
						sound = Audio.PlaySound(AssetType.SfxChat, 0.75, 0.67);
					}
					Score.Value = Math.Max(0, Score.Value - 50);
				}
				yield return 1;
			}

			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(2)) yield return 1;

			// Fade out and end
			startTime = Time.Real;
			TimeSpan fadeDuration = TimeSpan.FromSeconds(2);
			// The fade yields 1 minus the fraction of 2 s elapsed, so 0.5 s in yields 0.75. The
			// final 0 follows the loop.
			while (Time.Real - startTime < fadeDuration)
			{
				player.Move(InputDirection.Right); // allow walking off into infinity
				yield return 1.0 - (((Time.Real - startTime).TotalSeconds / fadeDuration.TotalSeconds));
			}
			yield return 0;
		}
	}

	public static class FlagEndScene
	{
		public static IEnumerable<double> Routine(Bernie player, MapInstance map, Game game)
		{
			// Start cutscene
			SpeedrunHelper.State.Cutscene = SpeedrunState.CutsceneState.Flag;
			player.StopBernieFist();
			Audio.Music.StopAllInstances();
			player.CanBeKilled = false;

			// Pull down flag
			var flagStartY = map.FlagY;
			var startTime = Time.Real;
			// The flag takes 0.15 s per unit of distance from its current height to the pole base,
			// so 8 units takes 1.2 s.
			var flagDuration = TimeSpan.FromSeconds((map.FlagPoleBaseY - map.FlagY) * 0.15);
			var fallSound = Audio.PlaySound(AssetType.SfxFlag, 1, 1);
			while (Time.Real - startTime < flagDuration)
			{
				var t = Calc.Clamp((Time.Real - startTime).TotalSeconds / flagDuration.TotalSeconds, 0, 1);
				map.FlagY = Calc.Lerp(flagStartY, map.FlagPoleBaseY, t);
				yield return 1;
			}
			// The last frame can end before t reaches 1, so the flag is set to the pole base
			// exactly here.
			map.FlagY = map.FlagPoleBaseY;
			// The slide sound is stopped only if it is still playing.
			if (fallSound != null && fallSound.State == Brivizo.Audio.AudioState.Playing) fallSound.Stop();

			// Walk to victory
			player.SpeedScalar = 0.5;
			bool playedMusic = false;
			while (player.X < map.FlagX + 8.5)
			{
				player.Move(InputDirection.Right);
				if (!playedMusic && player.X >= map.FlagX + 1)
				{
					playedMusic = true;
					Audio.PlayMusic(AssetType.MusVictory, false);
				}
				yield return 1;
			}

			// Level end text
			game.ShowEndText = true;
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1.5)) yield return 1; // 90 frames

			// Scoring
			TimeSpan accumulator = TimeSpan.Zero;
			TimeSpan frameTime = TimeSpan.FromTicks((long)Calc.Round(TimeSpan.TicksPerSecond / 60d));
			Brivizo.Audio.ISoundInstance sound = null;
			game.ShowEndVotes = true;
			// The vote and score tallies follow the same rules as in the lever scene.
			while (Score.Votes > 0)
			{
				accumulator += Time.RealElapsed;
				while (accumulator >= frameTime && Score.Votes > 0)
				{
					accumulator -= frameTime;
					Score.Votes--;
					game.LevelEndVotes++;
					if (sound != null) sound.Stop();
					sound = Audio.PlaySound(AssetType.SfxChat, 0.75, 0.67);
				}
				yield return 1;
			}

			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1)) yield return 1; // 60 frames

			// Scoring
			game.ShowEndScore = true;
			while (Score.Value > 0)
			{
				accumulator += Time.RealElapsed;
				while (accumulator >= frameTime && Score.Value > 0)
				{
					accumulator -= frameTime;
					if (Score.Value >= 50)
					{
						game.LevelEndVotes += 1;
						if (sound != null) sound.Stop();
						sound = Audio.PlaySound(AssetType.SfxChat, 0.75, 0.67);
					}
					Score.Value = Math.Max(0, Score.Value - 50);
				}
				yield return 1;
			}

			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1.825)) yield return 1;

			// Bus
			var startingFrameRule = (int)(game.FrameRuleTime.TotalSeconds * 60) / 21;
			while (true)
			{
				var x = (int)(game.FrameRuleTime.TotalSeconds * 60);
				if (x % 21 == 0 || x / 21 > startingFrameRule) break;
				yield return 1;
			}

			var busSprite = Assets.Get<Sprite>(AssetType.BusSprite);
			var busStart = Time.Game;
			var busDuration = TimeSpan.FromSeconds(3);
			while (Time.Game - busStart < busDuration)
			{
				var v = (Time.Game - busStart).Divide(busDuration);
				// The bus moves from one sprite width (SizeX × 16) left of 0 to one sprite width
				// past 256 over 3 s of game time. The pickup flag is set from the halfway point
				// on.
				game.BusX = (int)Calc.Floor(Calc.Lerp(-busSprite.SizeX * 16, 256 + busSprite.SizeX * 16, v));
				if (v >= 0.5)
				{
					game.BusPickedUp = true;
				}
				// Yields min((1 − v) × 3, 1). This stays 1 for the first two thirds, then falls to
				// 0; for example, v = 0.8 yields 0.6.
				yield return Math.Min((1 - v) * 3, 1);
			}
			yield return 0;
		}
	}
}
