/*
 * Names the kinds of input device the game distinguishes between.
 */
namespace SuperBernieWorld
{
	public enum ControllerType
	{
		Keyboard,
		XboxGamepad,
		PlayStationGamepad,
		NintendoProGamepad,
		SnesUsbGamepad,
		XInputGamepad,
	}
}
