/*
 * Declares the game-side context the interface reads: current mana and life, plus typed asset
 * lookup keyed by AssetType. It also holds the enums naming menu key functions and map directions.
 * Each enum alias shares the numeric value of the member it equals, so either name selects the
 * same asset, function or direction.
 */
using Brivizo;
using Brivizo.Gui;

namespace LoreFinderInterface
{
	public interface IGameContext : IGuiContext
	{
		double Mana { get; }
		double Life { get; }

		/// <summary>
		/// T must be a reference type; the AssetType value chooses the asset.
		/// </summary>
		T GetAsset<T>(AssetType type) where T : class;
	}

	public enum AssetType
	{
		MagentaEffect,
		ColorLUT0,
		ColorLUT1,
		ColorLUT2,
		ColorLUT3,
		ColorLUT4,
		ColorLUT5,
		ColorLUTBadEnd,
		ManaFrame,
		ManaBar,
		HeartsFrame,
		Hearts,
		WhiteOpaque,
		WhiteAdd,
		WhiteMultiply,
		MainFontKeyboard,
		MainFontXbox,
		MainFontNintendo,
		MainFontPlayStation,
		SndBulletImpactFlesh,
		SndBulletImpactTerrain,
		SndDoorClose,
		SndDoorOpen,
		SndGunshot,
		SndHit,
		SndJump,
		SndLand,
		SndShadowballCast,
		SndShadowballHit,
		SndTeleportAppear,
		SndTeleportVanish,
		SndTransformation,
		BgmBackground0,
		BgmBackground1,
		BgmBackground2,
		BgmBackground3,
		BgmBackground4,
		BgmBoss,
		BgmJingle,
		GuiHeartFull,
		GuiHeartEmpty,
		GuiBook,
		GuiBookClosed,
		GuiManaBarBg,
		GuiManaBar,
		SndAlgarottRoar,

		// The names the game and its HUD use for the same assets.
		ShaderMagenta = MagentaEffect,
		/// <summary>
		/// Shader, ShaderMagenta and MagentaEffect all equal 0, so they compare equal, and ToString
		/// may return any of these names.
		/// </summary>
		Shader = MagentaEffect,
		LUT0 = ColorLUT0,
		LUT1 = ColorLUT1,
		LUT2 = ColorLUT2,
		LUT3 = ColorLUT3,
		LUT4 = ColorLUT4,
		LUT5 = ColorLUT5,
		LUT6 = ColorLUTBadEnd,
		/// <summary>
		/// PaletteNothing has ColorLUT0's value, so it is the same asset as LUT0.
		/// </summary>
		PaletteNothing = ColorLUT0,
		GUIBase = ManaFrame,
		GUIBar = ManaBar,
		GUIGem0 = HeartsFrame,
		GUIGem1 = Hearts,
		ManaContainer = ManaFrame,
		Mana = ManaBar,
		HeartNoLife = HeartsFrame,
		Life = Hearts,
		LoreFinder_Graphics_HeartFull = GuiHeartFull,
		LoreFinder_Graphics_HeartEmpty = GuiHeartEmpty,
		LoreFinder_Graphics_Book = GuiBook,
		LoreFinder_Graphics_ManaBarBg = GuiManaBarBg,
		LoreFinder_Graphics_ManaBar = GuiManaBar,
	}

	/// <summary>
	/// None is 0, the default for an unset value; Left, Right and Down alias navigation members,
	/// but Up has no alias.
	/// </summary>
	public enum BindFunction
	{
		None,
		NavigateLeft,
		NavigateRight,
		NavigateUp,
		NavigateDown,
		Accept,
		Cancel,
		Left = NavigateLeft,
		Right = NavigateRight,
		Down = NavigateDown,
	}

	public enum MapDirection
	{
		None,
		Left,
		Right,
		Up,
		Down,
		/// <summary>
		/// The compass names alias the screen directions, for example West equals Left.
		/// </summary>
		West = Left,
		East = Right,
		North = Up,
		South = Down,
	}
}
