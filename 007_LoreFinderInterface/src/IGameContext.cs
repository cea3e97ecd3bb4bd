using Brivizo;
using Brivizo.Gui;

namespace LoreFinderInterface
{
	public interface IGameContext : IGuiContext
	{
		double Mana { get; }
		double Life { get; }

		/// <summary>
		/// The asset kind is fixed by the AssetType entry; T has to match what that entry holds.
		/// </summary>
		T GetAsset<T>(AssetType type) where T : class;
	}

	/// <summary>
	/// Groups graphics, fonts for each controller family, sounds (Snd), music (Bgm) and interface
	/// images (Gui).
	/// </summary>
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
	}

	/// <summary>
	/// None is the default value; the rest map to menu navigation, accept and cancel.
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
	}

	public enum MapDirection
	{
		None,
		Left,
		Right,
		Up,
		Down,
	}
}
