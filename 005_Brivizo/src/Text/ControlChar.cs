/*
 * Codes for control keys. CtrlA to CtrlZ are 1 to 26, the letter's place in the alphabet. CtrlEnd
 * and PrivateUse2 take 135 and 146 by following the value before them.
 */
namespace Brivizo.Text
{
	public enum ControlChar
	{
		CtrlA = 1,
		CtrlB = 2,
		CtrlC = 3,
		CtrlD = 4,
		CtrlE = 5,
		CtrlF = 6,
		CtrlG = 7,
		CtrlH = 8,
		Tab = 9,
		CtrlJ = 10,
		CtrlK = 11,
		CtrlL = 12,
		CtrlM = 13,
		CtrlN = 14,
		CtrlO = 15,
		CtrlP = 16,
		CtrlQ = 17,
		CtrlR = 18,
		CtrlS = 19,
		CtrlT = 20,
		CtrlU = 21,
		CtrlV = 22,
		CtrlW = 23,
		CtrlX = 24,
		CtrlY = 25,
		CtrlZ = 26,

		Escape = 27,

		Backspace = 28,

		CtrlHome = 134,
		CtrlEnd,

		PrivateUse1 = 145,
		PrivateUse2,
	}
}
