using Brivizo.Gui.Documentation;
namespace Brivizo
{
    /// <summary>
    /// Represents vertical alignment.
    /// </summary>
    [GuiSupport]
    public enum VAlign
    {
        /// <summary>
        /// Align to top.
        /// </summary>
        Top,

        /// <summary>
        /// Align to center.
        /// </summary>
        Center,
        Middle = Center,

        /// <summary>
        /// Align to bottom.
        /// </summary>
        Bottom
    }
}
