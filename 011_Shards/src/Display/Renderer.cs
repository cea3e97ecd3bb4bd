/*
 * Loads the plugin renderer, whose class needs a constructor taking the world generator and
 * content manager.
 */
using Brivizo;
using Shards.Entities;
using Shards.Environment;

namespace Shards.Display
{
    public class Renderer
    {
        public static IRenderer FromAssembly(string file, IWorldGenerator world, ContentManager content)
        {
            return AssemblyLoader.FromAssembly<IRenderer>(file, world, content);
        }
    }
}
