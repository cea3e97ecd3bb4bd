/*
 * Runs the title screen: the logo over the same cross-fading, scrolling level backdrop used by the
 * credits, and a main menu. The menu starts a game, opens an external link, steps sound-effect and
 * music volume, shows the credits, or exits. A second menu of link options is also built, with
 * Back returning through the menu stack. Start resets the speedrun state, the first Update starts
 * the fade tween and music, and Stop cancels the tween.
 */
using System;
using System.Linq;
using Brivizo;
using Brivizo.Tweening;

namespace SuperBernieWorld
{
	public class Titlescreen : Mode
	{
		private Maps.Map map;
		private GameRenderer[] renderers;
		private double scroll;
		private MenuStack menu;
		private Menu mainMenu;
		private Menu pitchInMenu;
		private MenuOption sfxVolume;
		private MenuOption musVolume;
		private bool playingMusic;
		private TweenSequence styleTween;
		private int styleIndex;
		private double styleAlpha;

		public Titlescreen(Container parent)
			: base(parent)
		{
			Console.WriteLine("Creating 'TitleScreen' mode");

			map = Assets.Maps.First();

			// Same five-slot cycle as the credits: slots 0–3 are tileset variants and slot 4
			// repeats slot 2.
			renderers = new GameRenderer[5];
			renderers[0] = new GameRenderer()
			{
				Map = map.MakeInstance(),
				Background = Assets.Get<Maps.Map>(AssetType.World1ParallaxBg)
			};
			AddTilesetSwappedMap(1);
			AddTilesetSwappedMap(2);
			AddTilesetSwappedMap(3);
			renderers[4] = renderers[2];

			menu = new MenuStack();
			mainMenu = new Menu();
			mainMenu.CanClose = false;
			// Options are spaced 16 px apart: 120, 136, 152, 168, 184, 200.
			int startY = 120;
			mainMenu.Add(new MenuOption("New Game", 128, startY, HAlign.Center, action: () =>
			{
				Parent.StartGame();
			}, sfx: AssetType.SfxCoin));
			startY += 16;
			const string peltenoTailsUrl = "https://studio.example/sequel/";
			mainMenu.Add(new MenuOption("Check out the Sequel", 128, startY, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device =>
			{
				Parent.TryOpenUrl(peltenoTailsUrl, device);
			}));
			startY += 16;
			// The option is kept in a field so the volume handlers can rewrite its text. Its first
			// two actions raise the volume and the third lowers it.
			mainMenu.Add(sfxVolume = new MenuOption($"Sfx Volume: {Calc.Round(Audio.SfxVolume * 100)}%", 128, startY, HAlign.Center, action: () =>
			{
				IncreaseSfxVolume();
			}, action2: () =>
			{
				IncreaseSfxVolume();
			}, action3: () =>
			{
				DecreaseSfxVolume();
			}));
			startY += 16;
			mainMenu.Add(musVolume = new MenuOption($"Music Volume: {Calc.Round(Audio.MusicVolume * 100)}%", 128, startY, HAlign.Center, action: () =>
			{
				IncreaseMusicVolume();
			}, action2: () =>
			{
				IncreaseMusicVolume();
			}, action3: () =>
			{
				DecreaseMusicVolume();
			}));
			startY += 16;
			mainMenu.Add(new MenuOption("Credits", 128, startY, HAlign.Center, action: () =>
			{
				Parent.ChangeMode(new Credits(Parent));
			}));
			startY += 16;
			mainMenu.Add(new MenuOption("Exit", 128, startY, HAlign.Center, action: () => { Parent.Close(); }, showMore: false));
			pitchInMenu = new Menu();
			pitchInMenu.Add(new MenuOption("Donate through ActBlue", 128, 112, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device => { Parent.TryOpenUrl("https://secure.actblue.com/donate/bernie-2020-splash?refcode=website-bar-200219", device); }));
			pitchInMenu.Add(new MenuOption("Install the Bern app", 128, 128, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device => { Parent.TryOpenUrl("https://berniesanders.com/bern-to-win/?_branch_match_id=744910863656416627&utm_medium=marketing", device); }));
			pitchInMenu.Add(new MenuOption("Texting for Bernie", 128, 144, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device => { Parent.TryOpenUrl("https://berniesanders.com/text/", device); }));
			pitchInMenu.Add(new MenuOption("Phone banking for Bernie", 128, 160, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device => { Parent.TryOpenUrl("https://berniesanders.com/call/", device); }));
			pitchInMenu.Add(new MenuOption("Organize with students for Bernie", 128, 176, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device => { Parent.TryOpenUrl("https://act.berniesanders.com/signup/im-student-and-i-support-bernie-sanders-president/", device); }));
			// Pops back to the previous menu on the stack.
			pitchInMenu.Add(new MenuOption("Back", 128, 192, HAlign.Center, action: () => { menu.Cancel(); }, showMore: false));
			menu.Open(mainMenu);
		}

		public override void Start()
		{
			Console.WriteLine("Starting 'TitleScreen' mode");
			// Reset helper variables for speedrunning
			SpeedrunHelper.State.CurrentLevel = -1;
			SpeedrunHelper.State.GameStarted = 0;
		}

		public override void Stop()
		{
			if (styleTween != null)
				styleTween.Cancel();
		}

		private void StartTweening()
		{
			styleTween = Tween.Sequence
			(
				Tween.Pause(3.5),
				Tween.Double().From(0).To(1).Duration(2).OnTick(v =>
				{
					styleAlpha = v;
				}).OnFinish(() =>
				{
					styleIndex += 1;
					styleAlpha = 0;
				})
			);
			styleTween.Loop(true);
			styleTween.Start();
		}

		private void AddTilesetSwappedMap(int index)
		{
			var map = this.map.MakeInstance();
			for (int i = 0; i < map.Tilesets.Count; i++)
			{
				if (map.Tilesets[i].Tileset == Assets.Get<Maps.Tileset>(AssetType.TilesetOutdoor1))
				{
					map.Tilesets[i] = new Maps.TilesetInfo(map.Tilesets[i].FirstGlobalID, Assets.Get<Maps.Tileset>((AssetType)(AssetType.TilesetOutdoor1 + index)));
				}
			}
			renderers[index] = new GameRenderer()
			{
				Map = map,
				Background = Assets.Get<Maps.Map>((AssetType)((int)AssetType.World1ParallaxBg + index))
			};
		}

		private void IncreaseSfxVolume()
		{
			// Adds 0.1, clamps to 0..1 and rounds to two decimals so repeated steps don't drift.
			// For example, 0.7+0.1 gives 0.7999… → 80 → 0.8. At 1.0 the value stays 1.
			Audio.SfxVolume = Calc.Round(Calc.Clamp(Audio.SfxVolume + 0.1, 0, 1) * 100) / 100.0;
			sfxVolume.Text = $"Sfx Volume: {Calc.Round(Audio.SfxVolume * 100)}%";
			try
			{
				// Save errors are swallowed, so the new volume still applies for this session even
				// if it isn't written.
				Core.SaveVolume();
			}
			catch
			{
			}
		}

		private void DecreaseSfxVolume()
		{
			Audio.SfxVolume = Calc.Round(Calc.Clamp(Audio.SfxVolume - 0.1, 0, 1) * 100) / 100.0;
			sfxVolume.Text = $"Sfx Volume: {Calc.Round(Audio.SfxVolume * 100)}%";
			try
			{
				Core.SaveVolume();
			}
			catch
			{
			}
		}

		private void IncreaseMusicVolume()
		{
			Audio.MusicVolume = Calc.Round(Calc.Clamp(Audio.MusicVolume + 0.1, 0, 1) * 100) / 100.0;
			musVolume.Text = $"Music Volume: {Calc.Round(Audio.MusicVolume * 100)}%";
			try
			{
				Core.SaveVolume();
			}
			catch
			{
			}
		}

		private void DecreaseMusicVolume()
		{
			Audio.MusicVolume = Calc.Round(Calc.Clamp(Audio.MusicVolume - 0.1, 0, 1) * 100) / 100.0;
			musVolume.Text = $"Music Volume: {Calc.Round(Audio.MusicVolume * 100)}%";
			try
			{
				Core.SaveVolume();
			}
			catch
			{
			}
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

		public override void Navigate(InputDirection dir)
		{
			if (menu.InMenu())
				menu.Move(dir);
		}

		public override void Accept(bool primaryButton)
		{
			if (menu.InMenu())
				menu.Accept();
		}

		public override void OpenUrl(InputDevice device)
		{
			if (menu.InMenu())
				menu.OpenUrl(device);
		}

		/// <summary>
		/// Unlike the credits, Cancel only goes back within the menu stack; the main menu can't be
		/// closed.
		/// </summary>
		public override void Cancel(bool primaryButton)
		{
			if (menu.InMenu())
				menu.Cancel();
		}

		public override void Update()
		{
			if (styleTween == null)
				StartTweening();

			// Same scroll rate as the credits: 60 units per real second, floored for all
			// renderers.
			scroll += 60 * Time.RealElapsed.TotalSeconds;
			for (int i = 0; i < renderers.Length; i++)
				renderers[i].Scroll = Calc.Floor(scroll);

			if (!playingMusic)
			{
				playingMusic = true;
				Audio.PlayMusic(AssetType.MusOverworld, true);
			}
		}

		public override void Render(SpriteBatch batch)
		{
			// Same cross-fade as the credits: the next style renders offscreen and is laid over
			// the current one at styleAlpha.
			using (batch.GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets(), clearColor: true))
				renderers[Calc.Mod(styleIndex + 1, renderers.Length)].Render(batch);
			Core.SwitchRenderTargets();
			renderers[Calc.Mod(styleIndex, renderers.Length)].Render(batch);

			batch.Begin(blendState: null, samplerState: TextureFilter.Nearest, rasterizerState: null);
			batch.Draw(Core.LastTarget, Vector2.Zero, Color.White * styleAlpha);

			{
				var texture = Assets.Get<Texture>(AssetType.Logo);
				// Centres the logo horizontally on the 256-px frame, 30 px from the top.
				batch.Draw(texture, new Vector2((256 - texture.Width) / 2, 30).Floor());
			}

			batch.End();

			menu.Render(batch);
		}
	}
}
