namespace Brivizo
{
    /// <summary>
    /// This is the component for converting object states to JSON, and from JSON back to an object state.
    /// </summary>
    public interface IMappable
    {
        /// <summary>
        /// Paired with IMappable&lt;T&gt;.FromJson, which rebuilds state from this output.
        /// </summary>
        JsonValue ToJson();
    }
}
