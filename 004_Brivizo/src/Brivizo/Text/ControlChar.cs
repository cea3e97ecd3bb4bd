namespace Brivizo.Text
{
    /// <summary>
    /// Represents a control character.
    /// </summary>
    public enum ControlChar
    {
        /// <summary>
        /// Values 1 to 26 follow the ASCII pattern where Ctrl plus a letter gives that letter's
        /// position in the alphabet, so CtrlA is 1 and CtrlZ is 26.
        /// </summary>
        CtrlA = 1,
        CtrlB = 2,
        CtrlC = 3,
        CtrlD = 4,
        CtrlE = 5,
        CtrlF = 6,
        CtrlG = 7,
        CtrlH = 8,
        /// <summary>
        /// Tab stands where CtrlI would be, since both are code 9.
        /// </summary>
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
        /// <summary>
        /// Backspace is given 28 here rather than the ASCII backspace code, which this enum names
        /// CtrlH.
        /// </summary>
        Backspace = 28,
        /// <summary>
        /// The values from here on lie above the ASCII range and are specific to this enum.
        /// </summary>
        CtrlHome = 134,
        CtrlEnd = 135,
        /// <summary>
        /// Marks the start of a region for private use,
        /// by the receiving terminal.
        /// </summary>
        PrivateUse1 = 145,
        /// <summary>
        /// Marks the end of a region for private use,
        /// by the receiving terminal.
        /// </summary>
        PrivateUse2 = 146
    }
}
