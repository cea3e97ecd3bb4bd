/*
 * Loads the game's content at startup into static fields and into a lookup keyed by AssetType.
 * Init must run before Get or any use of Maps or the audio managers. It loads animation atlases by
 * name without keeping them here, fills a sparse grid of maps, and loads one shader and the LUT
 * textures. It also sets up the music and sound managers with their tracks and cuts GUI sprites
 * from a single texture. Get returns a stored asset only when it exists, is non-null and has the
 * requested type.
 */
using System;
using Brivizo;
using System.Collections.Generic;
using Brivizo.Audio;
using LoreFinder.Maps;
using LoreFinder.Graphics;
using LoreFinderInterface;

namespace LoreFinder
{
	public static class Assets
	{
		static ContentManager content;
		/// <summary>
		/// Filled by Init and read only through Get.
		/// </summary>
		static Dictionary<AssetType, object> assets;

		public static AudioContext Audio;
		public static AudioManager SoundManager;
		public static AudioManager MusicManager;

		public static Map[,] Maps;

		public static void Init(ContentManager content, AudioContext audio)
		{
			Assets.content = content;
			Assets.Audio = audio;
			assets = new Dictionary<AssetType, object>();

			//Load the animations now.
			content.Load<AnimationAtlas>("player");
			content.Load<AnimationAtlas>("cultist");
			content.Load<AnimationAtlas>("turned");
			content.Load<AnimationAtlas>("beholder");
			content.Load<AnimationAtlas>("door");
			content.Load<AnimationAtlas>("eyes");
			content.Load<AnimationAtlas>("pistol");
			content.Load<AnimationAtlas>("elixir");
			content.Load<AnimationAtlas>("orb");
			content.Load<AnimationAtlas>("bullets");
			content.Load<AnimationAtlas>("projectiles");
			content.Load<AnimationAtlas>("lore");
			content.Load<AnimationAtlas>("flesh");
			content.Load<AnimationAtlas>("liquid");

			// Indexed by the two numbers in each file name; slots with no file stay null, e.g.
			// Maps[0, 0], Maps[0, 4] and Maps[3, 1].
			Maps = new Map[4, 6];
			Maps[0, 1] = content.Load<Map>("0-1.json");
			Maps[0, 2] = content.Load<Map>("0-2.json");
			Maps[0, 3] = content.Load<Map>("0-3.json");
			Maps[0, 5] = content.Load<Map>("0-5.json");
			Maps[1, 1] = content.Load<Map>("1-1.json");
			Maps[1, 2] = content.Load<Map>("1-2.json");
			Maps[1, 3] = content.Load<Map>("1-3.json");
			Maps[1, 4] = content.Load<Map>("1-4.json");
			Maps[1, 5] = content.Load<Map>("1-5.json");
			Maps[2, 1] = content.Load<Map>("2-1.json");
			Maps[2, 2] = content.Load<Map>("2-2.json");
			Maps[2, 3] = content.Load<Map>("2-3.json");
			Maps[2, 4] = content.Load<Map>("2-4.json");
			Maps[2, 5] = content.Load<Map>("2-5.json");
			Maps[3, 2] = content.Load<Map>("3-2.json");
			Maps[3, 3] = content.Load<Map>("3-3.json");
			Maps[3, 5] = content.Load<Map>("3-5.json");

			assets[AssetType.ShaderMagenta] = content.Load<Effect>("magenta.json");

			// Seven LUT textures, one for each of AssetType.LUT0 to LUT6, loaded with the same
			// flags as the GUI texture.
			assets[AssetType.LUT0] = content.LoadTexture("lut0.png", true, false, true);
			assets[AssetType.LUT1] = content.LoadTexture("lut1.png", true, false, true);
			assets[AssetType.LUT2] = content.LoadTexture("lut2.png", true, false, true);
			assets[AssetType.LUT3] = content.LoadTexture("lut3.png", true, false, true);
			assets[AssetType.LUT4] = content.LoadTexture("lut4.png", true, false, true);
			assets[AssetType.LUT5] = content.LoadTexture("lut5.png", true, false, true);
			assets[AssetType.LUT6] = content.LoadTexture("lut6.png", true, false, true);

			MusicManager = new AudioManager(Audio, 32);
			SoundManager = new AudioManager(Audio, 32);

			// The chained assignment sets master, music and sound volume all to 0.4.
			Audio.MasterVolume = MusicManager.Volume = SoundManager.Volume = 0.4;

			// Five music tracks are registered by name with MusicManager.
			content.LoadMusic("bgm1", MusicManager);
			content.LoadMusic("bgm2", MusicManager);
			content.LoadMusic("bgm3", MusicManager);
			content.LoadMusic("bgm4", MusicManager);
			content.LoadMusic("bgm5", MusicManager);

			Texture gui = content.LoadTexture("gui.png", true, false, true);
			// GUI pieces come from one texture: the base strip at the top, the bar at (4, 36), and
			// two gem variants stacked at y 64 and 96, each 160 by 32.
			assets[AssetType.GUIBase] = new SubTexture(gui, new Rectangle(0, 0, 160, 32));
			assets[AssetType.GUIBar] = new SubTexture(gui, new Rectangle(4, 36, 152, 24));
			assets[AssetType.GUIGem0] = new SubTexture(gui, new Rectangle(0, 64, 160, 32));
			assets[AssetType.GUIGem1] = new SubTexture(gui, new Rectangle(0, 96, 160, 32));
		}

		public static void Exit()
		{

		}

		/// <summary>
		/// Raises a different message for a missing key, a stored null and a wrong type, so a
		/// failed lookup shows which of the three happened.
		/// </summary>
		public static T Get<T>(AssetType asset) where T : class
		{
			object obj;
			if (!assets.TryGetValue(asset, out obj))
			{
				throw new Exception("Asset not found: " + asset.GetName<AssetType>());
			}
			if (obj == null)
			{
				throw new Exception("Asset " + asset.GetName<AssetType>() + " was null");
			}
			if (!(obj is T))
			{
				throw new Exception("Asset " + asset.GetName<AssetType>() + " was not an instance of type " + typeof(T).Name + " but of type " + obj.GetType().Name);
			}

			return (T)obj;
		}
	}
}
