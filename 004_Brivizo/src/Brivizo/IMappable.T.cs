using System.Runtime.CompilerServices;

namespace Brivizo
{
    /// <summary>
    /// Adds the reverse of ToJson, returning a T from JSON.
    /// </summary>
    public interface IMappable<T> : IMappable
    {
        [PreserveName]
        T FromJson(JsonValue json);
    }
}
