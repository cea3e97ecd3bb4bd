/*
 * Runs one playable level. The constructor derives world, level and display names from the map
 * index, seeds the shared random generator and builds the map instance, renderer and player. Start
 * subscribes to the global spawn events and Stop unsubscribes, so the two calls must be paired.
 * Input handlers move the player only while unpaused, outside the menu and before any end
 * coroutine exists. Each Update activates entities, runs physics, culls and merges entities,
 * counts down the timer, collects coins, and may start levelEndRoutine; that routine's yielded
 * values become the fade alpha, and its finish chooses the next mode.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using Brivizo;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Entities;
using Coroutines;
using Anim = Brivizo.Tweening.Tween;

namespace SuperBernieWorld
{
	public class Game : Mode
	{
		public Game(Container parent, int mapIndex) : base(parent)
		{
			Console.WriteLine("Creating 'Game' mode");

			// Maps come three per world, so map index 4 gives world 2, level 2, and index 8 gives
			// world 3, level 3.
			this.mapIndex = Calc.Mod(mapIndex, Assets.Maps.Count);
			world = this.mapIndex / 3 + 1;
			level = this.mapIndex % 3 + 1;
			name = Assets.MapNames[((world - 1) * 3 + (level - 1)) % Assets.MapNames.Count];
			shortName = Assets.MapNamesShort[((world - 1) * 3 + (level - 1)) % Assets.MapNames.Count];
			gopName = Assets.GopNames[(world - 1) % Assets.GopNames.Count];

			// Level is shifted 16 bits so it cannot collide with the world bits. The name hashes
			// make the seed depend on the level's names, and null names hash fixed strings
			// instead.
			Core.Random = new RNG((world * 10847 | (level * 10847 << 16)) ^ (name ?? "missing state name").GetUniqueHash() ^ (gopName ?? "missing republican name").GetUniqueHash());

			map = Assets.Maps[this.mapIndex].MakeInstance();

			// Backgrounds follow World1Bg with one per world, and level 3 uses entries four
			// further on; world 2, level 3 gives World1Bg + 5.
			background = Assets.Get<Map>(AssetType.World1Bg + (level == 3 ? 4 : 0) + world - 1);

			renderer = new GameRenderer { Map = map, Background = background };

			// The player is the leftmost Bernie; First throws if the map has none.
			player = map.Entities.Where(e => e is Bernie).OrderBy(e => e.X).Select(e => (Bernie)e).First();

			// This carries the power state kept in Core.BernieState into the new level; any other
			// state keeps the player's default size.
			switch (Core.BernieState)
			{
				case BernieState.Large: player.SetLarge(); break;
				case BernieState.Rose: player.SetRose(); break;
			}

			removeList = new List<Entity>();
			spawnedEntities = new HashSet<Entity>();

			// Create exit menu
			menu = new MenuStack();
			exitMenu = new Menu(
				new MenuOption("Exit to title?", 128, 104, HAlign.Center, null, null, null, true),
				new MenuOption("Yes", 96, 120, HAlign.Center, () => Parent.StartTitle(), null, null, true),
				new MenuOption("No", 160, 120, HAlign.Center, () => menu.Cancel(), null, null, false)
			) { Selected = 1 };

			// Only the first boss found is given a difficulty, which is the zero-based world.
			var boss = map.Entities.Where(e => e is IBoss).Select(e => (IBoss)e).FirstOrDefault();
			if (boss != null)
				boss.SetDifficulty(world - 1);

			particles = new List<Particle>();
		}

		public override void Start()
		{
			Console.WriteLine("Starting 'Game' mode");
			Console.WriteLine($"World {world}, level {level}");
			// The timer allows 0.9 seconds per unit of map width; a map 200 wide gets 180 seconds.
			timer = TimeSpan.FromSeconds(0.9 * map.Width);
			
			Score.Reset();
			Physics.Reset();

			// Entities and particles spawned through Core are buffered here; spawned entities join
			// the map in Update.
			Core.OnSpawnEntity += SpawnEntity;
			Core.OnSpawnParticle += SpawnParticle;

			// This is the baseline for FrameRuleTime.
			startedTime = Time.Game;

			SpeedrunHelper.State.CurrentLevel = mapIndex;
			SpeedrunHelper.State.GameStarted = 1;
		}

		public override void Stop()
		{
			Core.OnSpawnEntity -= SpawnEntity;
			Core.OnSpawnParticle -= SpawnParticle;
		}

		private void SpawnParticle(Particle p)
			=> particles.Add(p);

		/// <summary>
		/// The HashSet ignores the same entity spawned twice in one frame.
		/// </summary>
		private void SpawnEntity(Entity ent)
			=> spawnedEntities.Add(ent);

		public override void Move(InputDirection dir)
		{
			if (paused || menu.InMenu() || !PlayerControl)
				return;
			if (dir == InputDirection.Right)
				player.Move(InputDirection.Right);
			if (dir == InputDirection.Left)
				player.Move(InputDirection.Left);
			if (dir == InputDirection.Down)
				player.Crouch();
		}

		public override void MainButton(bool held)
		{
			if (paused || menu.InMenu() || !PlayerControl)
				return;
			// cancelButtonPress is set when a held button accepted or cancelled a menu option; it
			// blocks jumping until that button is released.
			if (!held)
				cancelButtonPress = false;
			if (!cancelButtonPress)
				player.Jump(held);
		}

		public override void AltButton(bool held)
		{
			if (paused || menu.InMenu() || !PlayerControl)
				return;
			if (!held)
				cancelButtonPress = false;
			if (!cancelButtonPress)
			{
				// Holding the button runs, and releasing it shoots.
				if (held)
					player.Run();
				else
					player.Shoot();
			}
		}

		public override void Navigate(InputDirection dir)
		{
			if (menu.InMenu())
				menu.Move(dir);
		}

		public override void Accept(bool primaryButton)
		{
			// The secondary button accepts inside the menu and otherwise toggles pause; the
			// primary button only acts inside the menu.
			if (!primaryButton)
			{
				if (menu.InMenu())
				{
					menu.Accept();
				}
				else
				{
					paused = !paused;
				}
				return;
			}
			
			if (menu.InMenu())
			{
				menu.Accept();
				cancelButtonPress = true;
			}
		}
		
		public override void OpenUrl(InputDevice device)
		{
			// Empty
		}

		public override void Cancel(bool primaryButton)
		{
			// The secondary button closes the menu, or unpauses, or else opens the exit prompt
			// with the cancel sound.
			if (!primaryButton)
			{
				if (menu.InMenu())
				{
					menu.Cancel();
				}
				else if (paused)
				{
					paused = false;
				}
				else
				{
					Menu.PlayCancelSound();
					menu.Open(exitMenu);
				}
				return;
			}
			
			if (menu.InMenu())
			{
				menu.Cancel();
				cancelButtonPress = true;
			}
		}

		public void Embiggen()
		{
			if (player != null)
				player.PowerUp();
		}
		public void Ensmallen()
		{
			if (player != null)
				player.PowerDown();
		}
		public void Emfisten()
		{
			if (player != null)
				player.BernieFist();
		}
		
		
		/// <summary>
		/// This returns zero so game time stands still while paused, in the menu, dying or changing
		/// size.
		/// </summary>
		public override TimeSpan GetElapsedGameTime(TimeSpan elapsed)
		{
			if (paused || menu.InMenu() || player.Dying)
				return TimeSpan.Zero;
			if (player.PoweringUpDown)
				return TimeSpan.Zero;
			else
				return elapsed;
		}

		private void PlayMusic(bool fast)
		{
			// Each fast track directly follows its normal track in AssetType, so m++ selects it;
			// level 3 uses its own pair.
			var m = level == 3 ? AssetType.MusTwospie : AssetType.MusWalking;
			if (fast)
				m++;
			Console.WriteLine("Playing music " + fast);
			Audio.Music.StopAllInstances();
			Audio.PlayMusic(m, true);
			// These flags stop Update from restarting the music every frame.
			if (fast) playingMusicFast = true; else playingMusic = true;
		}

		public override void Update()
		{
			if (!playingMusic)
				PlayMusic(false);

			// The tile range currently on screen is used for activation and off-screen culling.
			renderer.GetScreenTiles(out var left, out var right);

			// An open menu keeps this block running even when paused, though game time is zero
			// then.
			if (!paused || menu.InMenu())
			{
				if (levelEndRoutine != null && levelEndRoutine.Status != CoStatus.Finished)
				{
					// Each resume advances the end routine one step, and its yielded value is the
					// screen fade.
					alpha = levelEndRoutine.Resume().ReturnValue;
					if (levelEndRoutine.Status == CoStatus.Finished)
					{
						// A finished level leads to the end screen after world 4, level 3, to
						// StartGame after any other level 3, and otherwise to the next map through
						// PreLevel; a death restarts the same map.
						if (finishedLevel)
						{
							if (level == 3)
							{
								if (world == 4)
								{
									Parent.ChangeMode(new EndScreen(Parent));
								}
								else
								{
									Parent.StartGame(world);
								}
							}
							else
							{
								Parent.ChangeMode(new PreLevel(Parent, new Game(Parent, mapIndex + 1), world, level + 1));
							}
						}
						else
						{
							Parent.ChangeMode(new Game(Parent, mapIndex));
						}
					}
				}
				
				// While the player is dying or changing size, only the player updates and every
				// other entity is frozen.
				if (!player.PoweringUpDown && !player.Dying)
				{
					if (PlayerControl)
					{
						foreach (var entity in map.Entities)
						{
							// An entity is active when its X lies between left and right − 1.
							if (entity.X >= left && entity.X <= right - 1 && !entity.DoNotAutoActivate)
								entity.Activate();

							if (!entity.Dying)
								entity.TickAI();
						}
					}

					// The accumulator is kept across frames, so leftover physics time carries
					// over.
					var acc = physicsAccumulator;
					Physics.Resolve(map, ref acc);
					physicsAccumulator = acc;

					foreach (var entity in map.Entities)
					{
						entity.Update();
						// The stomp sound plays once for each dying entity other than Bernie.
						if (entity.Dying && !entity.Dead && !entity.DeathAudioPlayed && !(entity is Bernie))
						{
							Audio.PlaySound(AssetType.SfxStomp, 1.0);
							entity.DeathAudioPlayed = true;
						}
					}
				}
				else
				{
					player.Update();
				}

				// Removals are collected first so indices stay valid during the loop; an entity
				// listed twice is removed only once.
				removeList.Clear();
				for (int i2 = 0; i2 < map.Entities.Count; i2++)
				{
					var entity = map.Entities[i2];
					if (entity.Dead)
						removeList.Add(entity);
					if (entity is IShellEntity shell && shell.ShellState.Bouncing)
					{
						if (entity.X < left || entity.X > right - 1)
							removeList.Add(entity);
					}
					if (entity is RoseProjectile p)
					{
						if (entity.X < left || entity.X > right - 1)
							removeList.Add(entity);
					}
					// Y of 19 or more is below the map, so the entity is killed and dropped.
					if (entity.Y >= 19)
					{
						entity.Die();
						removeList.Add(entity);
					}
				}
				foreach (var entity in removeList)
					map.Entities.Remove(entity);

				// Spawns are merged after culling and activated at once, even if off screen.
				foreach (var entity in spawnedEntities)
				{
					if (!map.Entities.Contains(entity))
					{
						map.Entities.Add(entity);
						entity.Activate();
					}
				}
				spawnedEntities.Clear();

				if (PlayerControl)
				{
					// In the last 3 seconds the timer slows: one second of game time then removes
					// only about 0.67 seconds.
					timer -= timer.TotalSeconds <= timerGraceSeconds ? Time.GameElapsed.Divide(1.5) : Time.GameElapsed;
					if (timer < TimeSpan.Zero)
					{
                    	timer = TimeSpan.Zero;
                    	player.Die();
                	}

					// The fast music starts only once, the first time fewer than 30 seconds
					// remain.
					if (timer < TimeSpan.FromSeconds(30) && !playingMusicFast)
					{
						PlayMusic(true);
					}
				}

				// Once any routine exists, PlayerControl is false, so the later checks this frame
				// cannot replace it.
				if (player.X >= map.FlagX && PlayerControl)
				{
					finishedLevel = true;
					levelEndRoutine = Coroutine.Create(FlagEndScene.Routine(player, map, this), false);
					player.SpeedX = 0;
					// The bonus is 100 per unit above the pole base plus 1000; touching 4 units up
					// gives 1400.
					Score.Value += Calc.Floor(Math.Max(0, map.FlagPoleBaseY - player.Y) * 100 + 1 * 1000);
				}

				player.GetCollisionInfo(out var tileRect, out var entRect, out var entRectPrev);

				// Only the boss nearest the player along X is checked.
				var boss = map.Entities.Where(e => e is IBoss).OrderBy(e => Math.Abs(player.X - e.X)).Select(e => (IBoss)e).FirstOrDefault();
				var bossEnt = boss as Entity;
				// The end scene starts when the player's previous collision box passes 9 units
				// before the boss.
				if (boss != null && boss.IsFlamingHotCheeto && entRectPrev.Right > Calc.Floor(bossEnt.X - 9) && PlayerControl)
				{
					finishedLevel = true;
					levelEndRoutine = Coroutine.Create(LeverEndScene.Routine(player, map, this, boss, renderer), false);
					player.SpeedX /= 2;
				}
				else if (map.Lever != null && entRectPrev.Right > Calc.Floor(map.Lever.X) && PlayerControl)
				{
					finishedLevel = true;
					levelEndRoutine = Coroutine.Create(LeverEndScene.Routine(player, map, this, boss, renderer), false);
					player.SpeedX /= 2;
					// The lever end adds a flat 5000 points.
					Score.Value += 5000;
				}
				if (player.Dying && PlayerControl)
				{
					// finishedLevel stays false here, so the finished routine restarts this map.
					levelEndRoutine = Coroutine.Create(Died(player.Y >= 19), false);
				}

				// Coin tiles under the player's tile box are cleared, each worth 1 vote and 3
				// points; the coin sound restarts at most once per layer each frame.
				foreach (var layer in map.Layers)
				{
					bool collected = false;
					if (layer.IsCoinLayer)
					{
						for (int y = tileRect.Top; y < tileRect.Bottom; y++)
						{
							for (int x = tileRect.Left; x < tileRect.Right; x++)
							{
								if (layer.Area.Contains(x, y))
								{
									// Layer tiles are indexed relative to the layer area.
									if (layer.Tiles[x - layer.Area.Left, y - layer.Area.Top] != default(TileID))
									{
										Score.Votes++;
										Score.Value += 3;
										layer.Tiles[x - layer.Area.Left, y - layer.Area.Top] = default(TileID);
										if (!collected)
										{
											collected = true;
											if (coinSound != null)
												coinSound.Stop();
											coinSound = Audio.PlaySound(AssetType.SfxCoin, 1, 1);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		private void RenderUI(SpriteBatch batch)
		{
			var font = Core.MainFont;
			
			// Timer
			var timerColor = timer.TotalSeconds >= 11 ? Color.White : Color.White * Calc.Clamp(Calc.Wave(Time.Real.TotalSeconds * 7.5 * Math.PI) * 1.5, 0, 1);
			// The timer is padded to three digits; below 11 seconds its color pulses.
			font.DrawInto(Calc.Floor(timer.TotalSeconds).ToString("D3", CultureInfo.InvariantCulture), new Rectangle(212, 16, 25, 10), timerColor, HAlign.Right, VAlign.Top, 1, false, 0, -1, false);
			
			// Votes
			font.DrawInto(Calc.Floor(Score.Votes).ToString("D2", CultureInfo.InvariantCulture), new Rectangle(219, 5, 18, 10), Color.White, HAlign.Right, VAlign.Top, 1, false, 0, -1, false);
			
			// Score
			font.DrawInto(Calc.Floor(Score.Value).ToString("D7", CultureInfo.InvariantCulture), new Rectangle(95, 2, 80, 28), Color.White, HAlign.Center, VAlign.Middle, 1, false, 0, -1, false);

			// World and level
			font.DrawInto($"{world.ToStringInvariant()}-{level.ToStringInvariant()}", new Rectangle(49, 5, 25, 10), Color.White, HAlign.Left, VAlign.Top, 1, false, 0, -1, false);
			
			// Map name
			font.DrawInto(shortName, new Rectangle(13, 16, 62, 10), Color.White, HAlign.Center, VAlign.Top, 1, false, 0, -1, false);
		}
		
		public override void Render(SpriteBatch batch)
		{
			var font = Core.MainFont;
			
			// The renderer draws the map and calls RenderUI for the HUD.
			renderer.Render(batch, player, particles, false, RenderUI, BusPickedUp);

			if (BusX.HasValue)
			{
				batch.Begin(BatchSortMode.Deferred, TextureFilter.Point, TextureWrap.Clamp, null);
				var bus = Assets.Get<Sprites.Sprite>(AssetType.BusSprite).GetStanding(Time.Game.TotalSeconds * 8);
				// The bus is centred on BusX, and its bottom edge rests at y 208.
				batch.Draw(bus, new Vector2(BusX.Value - bus.Width / 2.0, 208 - bus.Height), Color.White, SpriteEffects.None, 0f);
				batch.End();
			}

			// Show controls at the start
			if (mapIndex == 0)
			{
				// The tutorial is anchored to the map, so it scrolls away as the view moves.
				int sx = renderer.ClampScroll(renderer.Scroll, map.Width);
				// Placeholders 5 and 7 add keyboard-only alternatives, and placeholder 6 drops the
				// fullscreen hint when DisableAltEnter is set.
				font.Draw(string.Format(
					TutorialText,
					'\uE100'.ToStringInvariant(), '\uE101'.ToStringInvariant(), '\uE105'.ToStringInvariant() + (Core.ControllerType == ControllerType.Keyboard ? null : '\uE107'.ToStringInvariant()), '\uE104'.ToStringInvariant() + (Core.ControllerType == ControllerType.Keyboard ? null : '\uE106'.ToStringInvariant()), '\uE102'.ToStringInvariant(),
					Core.ControllerType == ControllerType.Keyboard ? $" / {'\uE108'}{'\uE109'}" : "",
					Parent.DisableAltEnter ? "" : $"Fullscreen {'\uE11F'}",
					Core.ControllerType == ControllerType.Keyboard ? $" / {'\uE10A'}" : ""), 48 - sx, 80, Color.White);
			}

			if (CheetoDialogue != null)
			{
				font.DrawInto(CheetoDialogue, Rectangle.FromLTRB(40, 64, 216, 240), Color.White, HAlign.Center, VAlign.Top, 1, false, 0, CheetoDialogueLen, true);
			}

			// Result text
			if (ShowEndText)
			{
				font.DrawAligned(name + " complete!", new Vector2(128, 88), Color.White, HAlign.Center, VAlign.Top, 1);
			}
			
			// Boss battle text
			if (ShowDefeatText)
			{
				font.DrawAligned("You have defeated " + gopName + "!", new Vector2(128, 104), Color.White, HAlign.Center, VAlign.Top, 1);
			}
			
			// Votes
			int i = ShowDefeatText ? 16 : 0;
			// The votes and score lines move down 16 pixels when the defeat line is shown.
			if (ShowEndVotes)
			{
				font.DrawAligned("Votes", new Vector2(80, 104 + i), Color.White, HAlign.Left, VAlign.Top, 1);
				font.DrawAligned(LevelEndVotes.ToStringInvariant(), new Vector2(176, 104 + i), Color.White, HAlign.Right, VAlign.Top, 1);
			}
			
			// Score
			if (ShowEndScore)
			{
				font.DrawAligned("Score", new Vector2(80, 120 + i), Color.White, HAlign.Left, VAlign.Top, 1);
				font.DrawAligned(Score.Value.ToStringInvariant(), new Vector2(176, 120 + i), Color.White, HAlign.Right, VAlign.Top, 1);
			}

			if (menu.InMenu())
				menu.Render(batch);
		}

		/// <summary>
		/// Player control ends as soon as any end routine is created, and screen transitions follow
		/// the same rule.
		/// </summary>
		public bool PlayerControl => levelEndRoutine == null;

		public override bool DoTransition => PlayerControl;

		public override double Alpha => alpha;

		public bool ShowEndText { get; set; }

		public bool ShowDefeatText { get; set; }

		public bool ShowEndVotes { get; set; }

		public int LevelEndVotes { get; set; }

		public bool ShowEndScore { get; set; }

		public string CheetoDialogue { get; set; }

		public int CheetoDialogueLen { get; set; }

		/// <summary>
		/// This yields a fade alpha every frame using real time. A normal death waits 1 second,
		/// hops 3 units up in 0.5 seconds, then falls 20 units while alpha holds at 1 until 75% of
		/// 2.9 seconds and then drops linearly to 0. After falling off the map, alpha stays at 1
		/// until the last second of 4.4 seconds; at 3.9 seconds it is 0.5.
		/// </summary>
		private IEnumerable<double> Died(bool fellOffMap)
		{
			Audio.Music.StopAllInstances();
			if (!fellOffMap)
			{
				Audio.PlayMusic(AssetType.MusDeath, false);
				var startTime = Time.Real;
				while (Time.Real - startTime < TimeSpan.FromSeconds(1))
					yield return 1;
				var baseY = player.Y;
				var alpha = 1.0;
				var tween = Anim.Sequence(
					Anim.Double().From(0).To(1).OnTick(v => player.Y = baseY - Math.Sin(v * Math.PI) * 3).Duration(0.5),
					Anim.Parallel(
						Anim.Double().From(0).To(1).OnTick(v => player.Y = baseY + v * 20).Duration(0.8),
						Anim.Double().From(0).To(1).OnTick(v => alpha = 1 - Math.Max(0, v - 0.75) * 4).Duration(2.9)
					)
				).Start();
				while (tween.State != Brivizo.Tweening.TweenState.Finished)
					yield return alpha;
			}
			else
			{
				Audio.PlayMusic(AssetType.MusDeath, false);
				var startTime = Time.Real;
				var duration = TimeSpan.FromSeconds(4.4);
				while (Time.Real - startTime < duration)
					yield return 1 - Calc.Clamp((Time.Real - startTime).TotalSeconds - (duration.TotalSeconds - 1), 0, 1);
			}
		}
		
		/// <summary>
		/// This is game time since Start, and it pauses whenever GetElapsedGameTime returns zero.
		/// </summary>
		public TimeSpan FrameRuleTime => Time.Game - startedTime;

		public int? BusX { get; set; }

		public bool BusPickedUp { get; set; }

		GameRenderer renderer;
		Bernie player;
		MapInstance map;
		Map background;
		TimeSpan physicsAccumulator;
		List<Entity> removeList;
		int mapIndex;
		MenuStack menu;
		bool paused;
		TimeSpan timer;
		bool playingMusic;
		bool playingMusicFast;
		Brivizo.Audio.ISoundInstance coinSound;
		TimeSpan startedTime;

		const int timerGraceSeconds = 3;

		Menu exitMenu;
		bool cancelButtonPress;
		int world, level;
		string name, shortName, gopName;
		bool finishedLevel;
		Coroutine<double> levelEndRoutine;
		HashSet<Entity> spawnedEntities;
		double alpha = 1;

		List<Particle> particles;

		/// <summary>
		/// Placeholders 0–4 are control glyphs, and 5–7 are the optional additions built in Render.
		/// </summary>
		const string TutorialText = "Move {0}{1}{5}\r\nJump {2}\r\nRun/Fire {3}\r\nCrouch {4}{7}\r\n{6}";
	}
}
