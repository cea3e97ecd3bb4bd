/*
 * Holds game-wide static state read by the container, the modes and the entities. This covers
 * graphics and content references, player state, the random generator, coroutine and render-tween
 * pools, controller type, fonts and saved volume. Without local storage, volume loading and saving
 * return immediately. SpawnEntity and SpawnParticle only raise events, so nothing is delivered
 * unless a handler is subscribed. SwitchRenderTargets alternates two targets and keeps the
 * previous one reachable through LastTarget.
 */
using System;
using System.Collections.Generic;

using Brivizo;
using Brivizo.IO;

using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;
using CoroutinePool = Coroutines.CoroutinePool;

namespace SuperBernieWorld {
	public static class Core {

		public const bool ThrowCoroutines = false;

		private static RenderTarget currentTarget;
		private static RenderTarget lastTarget;
		private static List<RenderTarget> renderTargets;
		private static int renderTargetIndex = 0;

		private static CoroutinePool coroutines = new CoroutinePool();
		private static RenderTweenManager renderTweens = new RenderTweenManager();

		public const int TileSize = 16;
		/// <summary>
		/// Equal to the render target size created in Container.LoadContent; 256 / 16 gives 16
		/// tiles across.
		/// </summary>
		public const int ScreenWidth = 256;
		public const int ScreenHeight = 240;
		public const int DrawTilesX = 18;
		public const int KillPlaneY = 19;
		public const int StarBlockMinID = 32;
		public const int StarBlockMaxID = 35;

		/// <summary>
		/// Characters in the Unicode private-use area, so how they look depends entirely on the
		/// font that MainFont returns.
		/// </summary>
		public const char ChrLeft = (char)0xE100;
		public const char ChrRight = (char)0xE101;
		public const char ChrDown = (char)0xE102;
		public const char ChrUp = (char)0xE103;
		public const char ChrAltBtn = (char)0xE104;
		public const char ChrMainBtn = (char)0xE105;
		public const char ChrAltBtn2 = (char)0xE106;
		public const char ChrMainBtn2 = (char)0xE107;
		public const char ChrLeft2 = (char)0xE108;
		public const char ChrRight2 = (char)0xE109;
		public const char ChrDown2 = (char)0xE10A;
		public const char ChrFullscreen = (char)0xE11F;

		public static void Init() {
			// Without local storage, localStorage stays null, which the volume methods check
			// before doing anything.
			if (LocalStorage.Available) {
				localStorage = new Storage(localStorageRoot);
			}
			// Each call to Init replaces the random generator.
			Random = new RNG();
		}

		public static GraphicsDevice GraphicsDevice { get; set; }
		public static Container Container { get; set; }
		public static ContentManager Content { get; set; }

		public static BernieState BernieState { get; set; }
		public static RNG Random { get; set; }
		public static TileID CoinTile { get; set; }
		public static bool GodMode { get; set; }
		public static bool AntiGrav { get; set; }

		public static event Action<Entity> OnSpawnEntity;
		public static void SpawnEntity(Entity entity) {
			if (OnSpawnEntity != null) {
				OnSpawnEntity(entity);
			}
		}
		public static event Action<Particle> OnSpawnParticle;
		public static void SpawnParticle(Particle p) {
			if (OnSpawnParticle != null) {
				OnSpawnParticle(p);
			}
		}

		private static PixelFont mainFontXbox;
		private static PixelFont mainFontKeyboard;
		private static PixelFont mainFontNintendo;
		private static PixelFont mainFontPlayStation;
		public static void InitFonts(PixelFont mainKeyboard, PixelFont mainXbox, PixelFont mainNintendo, PixelFont mainPlayStation) {
			mainFontKeyboard = mainKeyboard;
			mainFontXbox = mainXbox;
			mainFontNintendo = mainNintendo;
			mainFontPlayStation = mainPlayStation;
		}

		/// <summary>
		/// Stays Keyboard until input from another device arrives.
		/// </summary>
		private static ControllerType controllerType = ControllerType.Keyboard;
		public static void SwitchControllerType(ControllerType type) {
			controllerType = type;
		}

		public static ControllerType ControllerType {
			get {
				return controllerType;
			}
		}

		public static PixelFont MainFont {
			get {
				// Xbox and XInput share one font, and the SNES USB pad uses the Nintendo font; any
				// other type gets the keyboard font. Each returns null until InitFonts has run.
				switch (controllerType) {
					case ControllerType.XboxGamepad: return mainFontXbox;
					case ControllerType.XInputGamepad: return mainFontXbox;
					case ControllerType.NintendoProGamepad: return mainFontNintendo;
					case ControllerType.PlayStationGamepad: return mainFontPlayStation;
					case ControllerType.SnesUsbGamepad: return mainFontNintendo;
					case ControllerType.Keyboard:
					default:
						return mainFontKeyboard;
				}
			}
		}

		public static Coroutines.CoroutinePool Coroutines {
			get {
				return coroutines;
			}
		}

		public static RenderTweenManager RenderTweens {
			get {
				return renderTweens;
			}
		}

		public static void DisposeRenderTargets() {
			Console.WriteLine("Disposing fullscreen rendertargets");
			if (renderTargets != null) {
				foreach (RenderTarget target in renderTargets) {
					// Each target is disposed separately, so one failure is logged without
					// stopping the rest.
					try {
						target.Dispose();
					} catch (Exception ex) {
						Console.WriteLine("Could not dispose fullscreen rendertarget: " + ex.ToStringInvariant());
					}
				}
			}
		}

		public static void CreateRenderTargets(int width, int height) {
			// Existing targets are disposed first, so calling this again recreates the pair at a
			// new size.
			DisposeRenderTargets();
			Console.WriteLine("Creating new rendertargets at " + width.ToStringInvariant() + "x" + height.ToStringInvariant());
			renderTargetIndex = 0;
			renderTargets = new List<RenderTarget>(2);
			for (int i = 0; i < 2; i++) {
				renderTargets.Add(new RenderTarget(width, height, true, false));
			}
		}

		public static RenderTarget SwitchRenderTargets(RenderTarget target = null) {
			lastTarget = currentTarget;
			if (target == null) {
				RenderTarget d = renderTargets[renderTargetIndex];
				// The index advances through Calc.Wrap with a bound of 2, matching the two targets
				// created above.
				renderTargetIndex = Calc.Wrap(renderTargetIndex + 1, 2);
				currentTarget = d;
			} else {
				// An explicit target becomes current without advancing the alternation index.
				currentTarget = target;
			}
			return currentTarget;
		}
		private static bool isRendering;

		public static void ResetRenderTargets() {
			lastTarget = null;
			currentTarget = null;
		}
		public static RenderTarget CurrentTarget { get { return currentTarget; } }
		public static RenderTarget LastTarget { get { return lastTarget; } }

		private const string localStorageRoot = "SuperBernieWorld";
		private static Storage localStorage;

		public static void LoadStoredVolume() {
			if (localStorage == null) return;
			double volume;
			// The shared "volume" key sets both channels first, and the separate keys then
			// override each one. Example: volume 80 with sfxvolume 50 gives music 0.8 and effects
			// 0.5.
			if (localStorage.Contains("volume") && Calc.TryParseNumber(localStorage.ReadText("volume"), out volume))
			{
				Audio.MusicVolume = volume / 100f;
				Audio.SfxVolume = volume / 100f;
			}
			double sfxVolume;
			if (localStorage.Contains("sfxvolume") && Calc.TryParseNumber(localStorage.ReadText("sfxvolume"), out sfxVolume)) {
				Audio.SfxVolume = sfxVolume / 100f;
			}
			double musVolume;
			if (localStorage.Contains("musvolume") && Calc.TryParseNumber(localStorage.ReadText("musvolume"), out musVolume)) {
				Audio.MusicVolume = musVolume / 100f;
			}
		}

		public static void SaveVolume() {
			if (localStorage == null) return;
			// Saved as whole percentages, the same scale that LoadStoredVolume divides by 100. The
			// shared "volume" key is never written here.
			localStorage.Write("sfxvolume", ((int)Calc.Round(Audio.SfxVolume * 100)).ToStringInvariant());
			localStorage.Write("musvolume", ((int)Calc.Round(Audio.MusicVolume * 100)).ToStringInvariant());
		}

	}

}
