/*
 * Builds the GUI root: a Manager over the game context that holds one InGameGui with no parent
 * widget.
 */
using LoreFinderInterface;
using Brivizo;
using Brivizo.Gui;
using Brivizo.GuiLibrary;

namespace LoreFinderGui {
    [GuiEntryPoint]
    public static class Gui {
        public static IGui Main(IGameContext context) {
            Manager manager = new Manager(context);
            manager.AddChild(new InGameGui(null));
            return manager;
        }
    }
}
