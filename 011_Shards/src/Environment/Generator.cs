/*
 * Loads the plugin world generator; its class needs a parameterless constructor.
 */
namespace Shards.Environment
{
    public static class Generator
    {
        public static IWorldGenerator FromAssembly(string file)
        {
            return AssemblyLoader.FromAssembly<IWorldGenerator>(file);
        }
    }
}
