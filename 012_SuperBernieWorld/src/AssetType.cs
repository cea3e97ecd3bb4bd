/*
 * Lists every asset key the game loads: fonts, title art, sprites, backgrounds, tilesets,
 * palettes, portraits, sound effects and music tracks.
 */
namespace SuperBernieWorld
{
	/// <summary>
	/// Members take implicit values from 0 in declaration order, so inserting one renumbers every
	/// member after it and breaks anything stored by number.
	/// </summary>
	public enum AssetType
	{
		MainFontKeyboard, MainFontXbox, MainFontNintendo, MainFontPlayStation,

		TitlescreenBackground, Logo, Spritesheet,
		BernieSpriteSmall, BernieSpriteLarge,

		MagambaSprite, MitchSpriteGreen, MitchSpriteRed,
		ParaMitchSpriteGreen, ParaMitchSpriteRed, TrashmanSprite,
		GopobooSprite, CheeseSprite, TikiTorcherSprite,

		World1ParallaxBg, World2ParallaxBg,
		World3ParallaxBg, World4ParallaxBg,

		World1CastleBg, World2CastleBg,
		World3CastleBg, World4CastleBg,

		TopPanel,

		GreenShellSprite, RedShellSprite, Cursor,

		PortraitBernie, PortraitTrump, PortraitJordan,
		PortraitCruz, PortraitMcConnell,

		IceSprite, FireSprite,

		SfxChat, SfxCoin, SfxFlag, SfxJump, SfxPowDown,
		SfxPowUp, SfxStomp, SfxBounce,
		SfxFire, MusVictory, MusDeath, MusInvincible,
		MusOverworld, MusOverworldFast, MusCastle, MusCastleFast,

		LeverSprite, RepublicanSprite, CheetoSprite,
		CoinSprite, TilesetOutdoor1, TilesetOutdoor2,
		TilesetOutdoor3, TilesetOutdoor4, 
		TilesetCastle1, TilesetCastle4,
		MoneyBagSprite, TikiTorchSprite, FxPalette, TexPalette,

		RoseSprite, FistSprite, RoseProjectileSprite, LavaSplashSprite,

		SfxShoot, SfxReveal, BusSprite,

		/// <summary>
		/// Names the code also uses for the entries above.
		/// </summary>
		GreenMitchSprite = MitchSpriteGreen, GreenParaMitchSprite = ParaMitchSpriteGreen,
		World1Bg = World1ParallaxBg, MusWalking = MusOverworld, MusTwospie = MusCastle,
		/// <summary>
		/// Aliases above reuse existing values; Unknown is -1, below every real entry.
		/// </summary>
		Unknown = -1,
	}
}
