/*
 * Menu entry identifiers: floors 1 to 5, the title-screen options, then settings rows, Apply and
 * Back.
 */
namespace LD32
{
	public enum MenuItemType
	{
		Floor1 = 0,
		Floor2 = 1,
		Floor3 = 2,
		Floor4 = 3,
		Floor5 = 4,
		CustomMaps = 5,
		Options = 6,
		GetGame = 7,
		Credits = 8,
		QuitGame = 9,
		MusicVolume = 10,
		SfxVolume = 11,
		InGameScale = 12,
		Resolution = 13,
		Fullscreen = 14,
		Language = 15,
		ClearData = 16,
		Apply = 17,
		Back = 18,
	}
}
