using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using Brivizo.Audio;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld {
	/// <summary>
	/// The game's content by AssetType: Init asks the ContentManager for every file, which then loads
	/// them over the next frames; Loaded runs once all are in. The sprites are cut from one sheet,
	/// each in a band of rows of its own height, its frames side by side in the order of the
	/// Sprite constructor's lists.
	/// </summary>
	public static class Assets {

		private static Dictionary<AssetType, object> assets;
		private static int sheetRow;

		public static List<Map> Maps;

		/// <summary>
		/// The name of each level, 1-1 to 4-3, shown on its card and when it is complete.
		/// </summary>
		public static List<string> MapNames = new List<string> {
			"Iowa", "New Hampshire", "Nevada",
			"South Carolina", "Texas", "California",
			"Michigan", "Florida", "Ohio",
			"Wisconsin", "Pennsylvania", "Capitol Hill",
		};

		/// <summary>
		/// The same names, short enough for the HUD.
		/// </summary>
		public static List<string> MapNamesShort = new List<string> {
			"IA", "NH", "NV", "SC", "TX", "CA", "MI", "FL", "OH", "WI", "PA", "DC",
		};

		/// <summary>
		/// The boss of each world's castle, in the order of the worlds' cutscenes.
		/// </summary>
		public static List<string> GopNames = new List<string> { "Cruz", "Jordan", "McConnell", "Trump" };

		public static void Init(ContentManager content, IAudioContext audio) {
			assets = new Dictionary<AssetType, object>();

			Add(AssetType.MainFontKeyboard, content.Load<PixelFont>("fonts/keyboard"));
			Add(AssetType.MainFontXbox, content.Load<PixelFont>("fonts/xbox"));
			Add(AssetType.MainFontNintendo, content.Load<PixelFont>("fonts/nintendo"));
			Add(AssetType.MainFontPlayStation, content.Load<PixelFont>("fonts/playstation"));

			Add(AssetType.Logo, content.LoadTexture("logo.png"));
			Add(AssetType.TopPanel, content.LoadTexture("toppanel.png"));
			Add(AssetType.Cursor, content.LoadTexture("cursor.png"));
			Add(AssetType.TexPalette, content.LoadTexture("palette.png"));
			Add(AssetType.PortraitBernie, content.LoadTexture("portraits/bernie.png"));
			Add(AssetType.PortraitTrump, content.LoadTexture("portraits/trump.png"));
			Add(AssetType.PortraitJordan, content.LoadTexture("portraits/jordan.png"));
			Add(AssetType.PortraitCruz, content.LoadTexture("portraits/cruz.png"));
			Add(AssetType.PortraitMcConnell, content.LoadTexture("portraits/mcconnell.png"));

			// Before the maps, whose entities take their sprites as they are read.
			var sheet = content.LoadTexture("sprites.png");
			Add(AssetType.Spritesheet, sheet);
			sheetRow = 0;
			AddSprite(AssetType.BernieSpriteSmall, sheet, 1, 1, 1, 3, 1, 1, 1, 1, 2);
			AddSprite(AssetType.BernieSpriteLarge, sheet, 1, 2, 1, 3, 1, 1, 1, 0, 2, 1, 4);
			AddSprite(AssetType.MagambaSprite, sheet, 1, 1, 0, 2, 0, 0, 0, 0, 0, 1);
			AddSprite(AssetType.MitchSpriteGreen, sheet, 1, 2, 0, 2);
			AddSprite(AssetType.MitchSpriteRed, sheet, 1, 2, 0, 2);
			AddSprite(AssetType.ParaMitchSpriteGreen, sheet, 1, 2, 0, 2);
			AddSprite(AssetType.ParaMitchSpriteRed, sheet, 1, 2, 0, 2);
			AddSprite(AssetType.GreenShellSprite, sheet, 1, 1, 1, 4);
			AddSprite(AssetType.RedShellSprite, sheet, 1, 1, 1, 4);
			AddSprite(AssetType.TrashmanSprite, sheet, 1, 2, 2);
			AddSprite(AssetType.GopobooSprite, sheet, 1, 1, 2);
			AddSprite(AssetType.CheeseSprite, sheet, 1, 1, 1);
			AddSprite(AssetType.RoseSprite, sheet, 1, 1, 1);
			AddSprite(AssetType.FistSprite, sheet, 1, 1, 1);
			AddSprite(AssetType.TikiTorcherSprite, sheet, 1, 2, 0, 2, 0, 0, 0, 0, 0, 0, 2);
			AddSprite(AssetType.RepublicanSprite, sheet, 2, 2, 1, 2, 0, 0, 1, 0, 0, 0, 2);
			AddSprite(AssetType.TikiTorchSprite, sheet, 1, 1, 2);
			AddSprite(AssetType.MoneyBagSprite, sheet, 1, 1, 1);
			AddSprite(AssetType.IceSprite, sheet, 1, 1, 0, 2);
			AddSprite(AssetType.FireSprite, sheet, 1, 1, 0, 2);
			AddSprite(AssetType.LeverSprite, sheet, 1, 1, 1, 1);
			AddSprite(AssetType.CheetoSprite, sheet, 2, 2, 1, 1, 0, 0, 1, 0, 0, 1, 4);
			AddSprite(AssetType.RoseProjectileSprite, sheet, 1, 1, 2);
			AddSprite(AssetType.LavaSplashSprite, sheet, 1, 1, 4);
			AddSprite(AssetType.CoinSprite, sheet, 1, 1, 4);
			AddSprite(AssetType.BusSprite, sheet, 4, 2, 2);

			// Titlescreen and Credits swap the four outdoor tilesets by their order here.
			Add(AssetType.TilesetOutdoor1, content.Load<Tileset>("tilesets/outdoor1.json"));
			Add(AssetType.TilesetOutdoor2, content.Load<Tileset>("tilesets/outdoor2.json"));
			Add(AssetType.TilesetOutdoor3, content.Load<Tileset>("tilesets/outdoor3.json"));
			Add(AssetType.TilesetOutdoor4, content.Load<Tileset>("tilesets/outdoor4.json"));
			Add(AssetType.TilesetCastle1, content.Load<Tileset>("tilesets/castle1.json"));
			Add(AssetType.TilesetCastle4, content.Load<Tileset>("tilesets/castle4.json"));

			for (int world = 1; world <= 4; world++) {
				Add(AssetType.World1ParallaxBg + world - 1, content.Load<Map>("maps/bg-world" + world.ToStringInvariant() + ".json"));
				Add(AssetType.World1CastleBg + world - 1, content.Load<Map>("maps/bg-castle" + world.ToStringInvariant() + ".json"));
			}
			Maps = new List<Map>();
			for (int world = 1; world <= 4; world++)
				for (int level = 1; level <= 3; level++)
					Maps.Add(content.Load<Map>("maps/" + world.ToStringInvariant() + "-" + level.ToStringInvariant() + ".json"));

			Add(AssetType.SfxChat, content.LoadSound("sfx/chat", Audio.Effects));
			Add(AssetType.SfxCoin, content.LoadSound("sfx/coin", Audio.Effects));
			Add(AssetType.SfxFlag, content.LoadSound("sfx/flag", Audio.Effects));
			Add(AssetType.SfxJump, content.LoadSound("sfx/jump", Audio.Effects));
			Add(AssetType.SfxPowDown, content.LoadSound("sfx/powdown", Audio.Effects));
			Add(AssetType.SfxPowUp, content.LoadSound("sfx/powup", Audio.Effects));
			Add(AssetType.SfxStomp, content.LoadSound("sfx/stomp", Audio.Effects));
			Add(AssetType.SfxBounce, content.LoadSound("sfx/bounce", Audio.Effects));
			Add(AssetType.SfxFire, content.LoadSound("sfx/fire", Audio.Effects));
			Add(AssetType.SfxShoot, content.LoadSound("sfx/shoot", Audio.Effects));
			Add(AssetType.SfxReveal, content.LoadSound("sfx/reveal", Audio.Effects));
			Add(AssetType.MusVictory, content.LoadMusic("music/victory", Audio.Music));
			Add(AssetType.MusDeath, content.LoadMusic("music/death", Audio.Music));
			Add(AssetType.MusInvincible, content.LoadMusic("music/invincible", Audio.Music));
			Add(AssetType.MusOverworld, content.LoadMusic("music/overworld", Audio.Music));
			Add(AssetType.MusOverworldFast, content.LoadMusic("music/overworldfast", Audio.Music));
			Add(AssetType.MusCastle, content.LoadMusic("music/castle", Audio.Music));
			Add(AssetType.MusCastleFast, content.LoadMusic("music/castlefast", Audio.Music));
		}

		private static void Add(AssetType type, object asset) {
			assets[type] = asset;
		}

		/// <summary>
		/// frames holds the number of frames of each list of the Sprite constructor, standing first;
		/// lists left out have none.
		/// </summary>
		private static void AddSprite(AssetType type, Texture sheet, int sizeX, int sizeY, params int[] frames) {
			var lists = new List<SubTexture>[9];
			int x = 0;
			for (int i = 0; i < frames.Length; i++) {
				lists[i] = new List<SubTexture>();
				for (int f = 0; f < frames[i]; f++, x += sizeX)
					lists[i].Add(Sprite.MakeFrame(sheet, x, sheetRow, sizeX, sizeY));
			}
			sheetRow += sizeY;
			Add(type, new Sprite(sizeX, sizeY, lists[0], lists[1], lists[2], lists[3], lists[4], lists[5], lists[6], lists[7], lists[8]));
		}

		/// <summary>
		/// Called once everything has loaded: the fonts go to Core, and coins are marked with the
		/// coin tile of the first tileset.
		/// </summary>
		public static void Loaded() {
			Core.InitFonts(Get<PixelFont>(AssetType.MainFontKeyboard), Get<PixelFont>(AssetType.MainFontXbox),
				Get<PixelFont>(AssetType.MainFontNintendo), Get<PixelFont>(AssetType.MainFontPlayStation));
			Core.CoinTile = new TileID(1, 38);
		}

		/// <summary>
		/// Throws if the asset is missing or not of type T.
		/// </summary>
		public static T Get<T>(AssetType type) where T : class {
			object asset;
			if (assets == null || !assets.TryGetValue(type, out asset))
				throw new KeyNotFoundException("Asset not found: " + type);
			var typed = asset as T;
			if (typed == null)
				throw new InvalidCastException("Asset " + type + " is a " + asset.GetType().Name + ", not a " + typeof(T).Name);
			return typed;
		}
	}
}
