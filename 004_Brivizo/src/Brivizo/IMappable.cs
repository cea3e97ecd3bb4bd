namespace Brivizo
{
    /// <summary>
    /// This is the component for converting object states to JSON, and from JSON back to an object state.
    /// </summary>
    /// <remarks>
    /// A marker: ToJson, ToDynamicMap and the readers are <see cref="MappableExtensions"/> on top
    /// of <see cref="IMappable{T}.FromDynamicMap"/>.
    /// </remarks>
    public interface IMappable
    {
    }
}
