/*
 * What the GUI sees of the game: renderer, current world preview and regeneration.
 */
using Brivizo;
using Brivizo.Gui;
using Shards.Display;
using Shards.Environment;

namespace Shards
{
    public interface IShardsGame : IGuiContext
    {
        IRenderer Renderer { get; }
        WorldPreview WorldPreview { get; }

        void Generate();
    }
}
