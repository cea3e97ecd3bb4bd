/*
 * Widget manager typed to IGameContext, exposed to the game as IGui.
 */
using Brivizo;
using Brivizo.Gui;
using LoreFinderInterface;

namespace LoreFinderGui {
    public class Manager : WidgetManager<IGameContext>, IGui {
        public Manager(IGameContext context) : base(context) { }
    }
}
