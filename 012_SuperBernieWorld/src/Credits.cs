/*
 * Runs the credits screen: a staff menu whose entries open links, with a Continue option back to
 * the title screen. Behind it, a scrolling level cross-fades between tileset variants, and pairs
 * of enemy names and sprites slide through black bars at the top and bottom. The constructor
 * builds five renderers and the menu, and the first Update starts two looping tweens and the
 * music. After that, Update advances the scroll, the tweens write styleIndex, styleAlpha,
 * enemyIndex and enemyPositionAlpha, and Render reads those fields. Stop cancels both tweens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using Brivizo.Tweening;

namespace SuperBernieWorld
{
	public class Credits : Mode
	{
		/// <summary>
		/// One credits entry: a display name and one or more sprites drawn side by side under it,
		/// 16 px apart.
		/// </summary>
		private struct EnemyInfo
		{
			public readonly AssetType[] SpriteTypes;
			public readonly string Name;

			public EnemyInfo(string name, params AssetType[] spriteTypes)
			{
				SpriteTypes = spriteTypes;
				Name = name;
			}
		}

		/// <summary>
		/// Render shows entries in pairs, enemyIndex in the top bar and the next entry in the
		/// bottom bar, and each tween cycle advances by 2. With these 10 entries the pairs are
		/// (0,1), (2,3) … (8,9), then back to (0,1).
		/// </summary>
		private readonly List<EnemyInfo> enemyInfo = new List<EnemyInfo>()
		{
			new EnemyInfo("Magamba", AssetType.MagambaSprite),
			new EnemyInfo("Trashman", AssetType.TrashmanSprite),
			new EnemyInfo("Mitch Troopa", AssetType.MitchSpriteGreen, AssetType.MitchSpriteRed),
			new EnemyInfo("Mitch Paratroopa", AssetType.ParaMitchSpriteGreen, AssetType.ParaMitchSpriteRed),
			new EnemyInfo("Tiki Torcher", AssetType.TikiTorcherSprite),
			new EnemyInfo("ICE Bullet", AssetType.IceSprite),
			new EnemyInfo("Republican", AssetType.RepublicanSprite),
			new EnemyInfo("Gopoboo", AssetType.GopobooSprite),
			new EnemyInfo("Flaming Hot Cheeto", AssetType.FireSprite),
			new EnemyInfo("Trump", AssetType.CheetoSprite),
		};

		private Maps.Map map;
		private GameRenderer[] renderers;
		private double scroll;
		private MenuStack menu;
		private bool playingMusic;
		private TweenSequence styleTween;
		private int styleIndex;
		private double styleAlpha;
		private int enemyIndex;
		private TweenSequence enemyTween;
		private double enemyPositionAlpha;
		/// <summary>
		/// When true, CheetoSprite entries draw their power-up animation instead of the standing
		/// one.
		/// </summary>
		private bool fromEndGame;

		public Credits(Container parent, bool fromEndGame = false)
			: base(parent)
		{
			Console.WriteLine("Creating 'Credits' mode");

			map = Assets.Maps.First();
			this.fromEndGame = fromEndGame;

			// Slot 0 uses the unmodified map and slots 1–3 get swapped tilesets. Slot 4 reuses
			// slot 2, so Mod(styleIndex, 5) walks 0,1,2,3,2 and then returns to 0.
			renderers = new GameRenderer[5];
			renderers[0] = new GameRenderer()
			{
				Map = map.MakeInstance(),
				Background = Assets.Get<Maps.Map>(AssetType.World1ParallaxBg)
			};
			// These calls write into renderers and copy this.map, so they must come after both are
			// set.
			AddTilesetSwappedMap(1);
			AddTilesetSwappedMap(2);
			AddTilesetSwappedMap(3);
			renderers[4] = renderers[2];

			menu = new MenuStack();
			var staff = new Menu();
			// Cancel below leaves the mode directly rather than closing this menu.
			staff.CanClose = false;
			staff.Add(new MenuOption("CREDITS", new Point(128, 64), HAlign.Center));
			staff.Add(new MenuOption("Alex Rivers: Lead Dev, Producer", 128, 85, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device =>
			{
				Parent.TryOpenUrl("https://credits.example/lead-dev", device);
			}));
			staff.Add(new MenuOption("Sam Porter: Writer, Producer", 128, 101, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device =>
			{
				Parent.TryOpenUrl("https://credits.example/writer", device);
			}));
			staff.Add(new MenuOption("Chris Dale: Lead Artist", 128, 117, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device =>
			{
				Parent.TryOpenUrl("https://credits.example/lead-artist", device);
			}));
			staff.Add(new MenuOption("Jordan Blake: Level Designer", 128, 133, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device =>
			{
				Parent.TryOpenUrl("https://credits.example/level-designer", device);
			}));
			staff.Add(new MenuOption("Taylor Quinn: Portraits & Logo", 128, 149, HAlign.Center, null, null, null, true, AssetType.SfxChat, 1, device =>
			{
				Parent.TryOpenUrl("https://credits.example/portraits", device);
			}));
			staff.Add(new MenuOption("Continue", 128, 168, HAlign.Center, action: () =>
			{
				Next();
			}));
			menu.Open(staff);
		}

		public override void Start()
		{
			Console.WriteLine("Starting 'Credits' mode");
		}

		/// <summary>
		/// Replaces this mode with a new title screen; both Continue and Cancel end up here.
		/// </summary>
		private void Next()
		{
			Parent.ChangeMode(new Titlescreen(Parent));
		}

		/// <summary>
		/// Both tweens loop forever, so they must be cancelled here. The null checks cover a Stop
		/// that happens before the first Update created them.
		/// </summary>
		public override void Stop()
		{
			if (styleTween != null)
				styleTween.Cancel();
			if (enemyTween != null)
				enemyTween.Cancel();
		}

		/// <summary>
		/// styleTween holds for 3.5 s, fades styleAlpha from 0 to 1 over 2 s, then steps styleIndex
		/// and resets the alpha, which gives a 5.5 s loop. enemyTween waits 0.25 s, slides 0→0.5 in
		/// 1 s, holds 4 s, slides 0.5→1 in 1 s, then advances the pair, which gives a 6.25 s loop.
		/// </summary>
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

			enemyTween = Tween.Sequence
			(
				Tween.Pause(0.25),
				Tween.Double().From(0).To(0.5).Duration(1).OnTick(v =>
				{
					enemyPositionAlpha = v;
				}),
				Tween.Pause(4.0),
				Tween.Double().From(0.5).To(1).Duration(1).OnTick(v =>
				{
					enemyPositionAlpha = v;
				}).OnFinish(() =>
				{
					// Advances by 2 because each cycle displays two entries; the modulo wraps,
					// e.g. (8+2)%10 = 0.
					enemyIndex = (enemyIndex + 2) % enemyInfo.Count;
				})
			);
			enemyTween.Loop(true);
			enemyTween.Start();
		}

		/// <summary>
		/// Copies the first map and points every tileset slot that uses TilesetOutdoor1 at the
		/// tileset index enum steps later. FirstGlobalID is kept, so tile ids still resolve. For
		/// example, index 2 uses TilesetOutdoor1+2 and World1ParallaxBg+2, which relies on those
		/// enum members being consecutive.
		/// </summary>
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

		public override void AltButton(bool held)
		{
		}

		public override void MainButton(bool held)
		{
		}

		public override void Move(InputDirection dir)
		{
		}

		/// <summary>
		/// Menu input is forwarded only while the menu stack reports an open menu.
		/// </summary>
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
		/// Leaves the credits at once, whatever the menu state.
		/// </summary>
		public override void Cancel(bool primaryButton)
		{
			Next();
		}

		/// <summary>
		/// The tweens start lazily on the first Update, not in the constructor or Start.
		/// </summary>
		public override void Update()
		{
			if (styleTween == null)
				StartTweening();

			// Advances 60 units per real second (one per frame at 60 fps). Every renderer gets the
			// same floored value, so the layers stay in step.
			scroll += 60 * Time.RealElapsed.TotalSeconds;
			for (int i = 0; i < renderers.Length; i++)
				renderers[i].Scroll = Calc.Floor(scroll);

			if (!playingMusic)
			{
				playingMusic = true;
				Audio.PlayMusic(AssetType.MusOverworld, true);
			}
		}

		/// <summary>
		/// Draws the next style into a cleared target and the current style normally, then lays the
		/// target over it at styleAlpha. At alpha 1 the tween's finish handler makes the faded-in
		/// style current and resets the alpha, so there is no visible jump.
		/// </summary>
		public override void Render(SpriteBatch batch)
		{
			using (batch.GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets(), clearColor: true))
				renderers[Calc.Mod(styleIndex + 1, renderers.Length)].Render(batch);
			Core.SwitchRenderTargets();
			renderers[Calc.Mod(styleIndex, renderers.Length)].Render(batch);

			batch.Begin(blendState: null, samplerState: TextureFilter.Nearest, rasterizerState: null);
			batch.Draw(Core.LastTarget, Vector2.Zero, Color.White * styleAlpha);

			// Draw bars
			int barHeight = 56;
			batch.DrawRectangle(new RectangleF(0, 0, 256, barHeight), Color.Black);
			batch.DrawRectangle(new RectangleF(0, 240 - barHeight, 256, barHeight), Color.Black);
			batch.End();

			int enemyIndex2 = (enemyIndex + 1) % enemyInfo.Count;

			var oldInfo = enemyInfo[enemyIndex];
			var newInfo = enemyInfo[enemyIndex2];

			// Sprite animation time runs at five times game time.
			double t = Time.Game.TotalSeconds * 5;

			{
				// The x position goes from -64 at alpha 0 to 128 (screen centre) at 0.5 to 320 at
				// 1. The name enters from the left, holds centred during the 4 s pause, then
				// leaves right.
				double dest = -64 + 384 * enemyPositionAlpha;
				Core.MainFont.DrawAligned(oldInfo.Name, new Vector2(dest, 12), Color.White, hAlign: HAlign.Center, vAlign: VAlign.Middle);

				batch.Begin(blendState: null, samplerState: TextureFilter.Nearest, rasterizerState: null);
				// The group width is the sum of the standing frame widths plus 16 px gaps; two
				// 16-px sprites give 48, so the group starts 24 px left of centre. It is measured
				// with standing frames even when a power-up frame is drawn.
				double totalWidth = 0;
				for (int j = 0; j < oldInfo.SpriteTypes.Length; j++)
				{
					if (j > 0)
						totalWidth += 16;
					var sprite = Assets.Get<Sprites.Sprite>(oldInfo.SpriteTypes[j]);
					totalWidth += sprite.GetStanding(t).Width;
				}

				double width = -64 + 384 * enemyPositionAlpha;
				width -= totalWidth / 2f;
				for (int j = 0; j < oldInfo.SpriteTypes.Length; j++)
				{
					var sprite = Assets.Get<Sprites.Sprite>(oldInfo.SpriteTypes[j]);
					SubTexture frame;
					if (oldInfo.SpriteTypes[j] == AssetType.CheetoSprite && fromEndGame)
						frame = sprite.GetPowerUp(t / 2);
					else
						frame = sprite.GetStanding(t);
					// Centres each frame in the bar rows below the 14-px text band: a 16-px frame
					// gets (56-14-16)/2+14 = 27.
					var y = (barHeight - 14 - frame.Height) / 2f + 14;
					batch.Draw(frame, new Vector2(width, y).Floor());
					width += frame.Width + 16f;
				}
				batch.End();

				// The bottom row mirrors the top: x goes 320→128→-64, right to left, and the
				// sprites are flipped horizontally to face that way.
				Core.MainFont.DrawAligned(newInfo.Name, new Vector2(320 - 384 * enemyPositionAlpha, 240 - barHeight + 12), Color.White, hAlign: HAlign.Center, vAlign: VAlign.Middle);

				batch.Begin(blendState: null, samplerState: TextureFilter.Nearest, rasterizerState: null);
				totalWidth = 0;
				for (int j = 0; j < newInfo.SpriteTypes.Length; j++)
				{
					if (j > 0)
						totalWidth += 16;
					var sprite = Assets.Get<Sprites.Sprite>(newInfo.SpriteTypes[j]);
					totalWidth += sprite.GetStanding(t).Width;
				}

				width = 320 - 384 * enemyPositionAlpha;
				width -= totalWidth / 2f;
				for (int j = 0; j < newInfo.SpriteTypes.Length; j++)
				{
					var sprite = Assets.Get<Sprites.Sprite>(newInfo.SpriteTypes[j]);
					SubTexture frame;
					if (newInfo.SpriteTypes[j] == AssetType.CheetoSprite && fromEndGame)
						frame = sprite.GetPowerUp(t / 2);
					else
						frame = sprite.GetStanding(t);
					var y = (barHeight - 14 - frame.Height) / 2f + 14;
					batch.Draw(frame, new Vector2(width, 240 - barHeight + y).Floor(), effects: SpriteEffects.FlipHorizontally);
					width += frame.Width + 16f;
				}
				batch.End();
			}

			// The menu is drawn last so it sits above the background and bars.
			menu.Render(batch);
		}
	}
}
