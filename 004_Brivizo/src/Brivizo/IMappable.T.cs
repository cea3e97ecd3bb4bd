using System.Runtime.CompilerServices;

namespace Brivizo
{
    /// <summary>
    /// Adds the reverse of ToDynamicMap, returning a T from a map of its state.
    /// </summary>
    public interface IMappable<T> : IMappable
    {
        [PreserveName]
        T FromDynamicMap(dynamic map);
    }
}
