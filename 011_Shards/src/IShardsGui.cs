namespace Shards
{
    /// <summary>
    /// The root of the GUI that the host compiles from the Gui folder at run time. The host calls
    /// nothing on it: the loaded object is updated and rendered as an IGameComponent, and it reaches
    /// the game through the IShardsGame context it is given.
    /// </summary>
    public interface IShardsGui
    {
    }
}
