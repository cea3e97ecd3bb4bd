namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Indicates whether a container is an array or an object.
    /// Used for reverting back to the parent container when
    /// exiting a child container.
    /// </summary>
    public enum JsonContainerType
    {
        /// <summary>
        /// An object, which is basically a key:value along with arbitrary types of data and
        /// additional nested containers.
        /// </summary>
        Object,

        /// <summary>
        /// An array is preceded by '['
        /// </summary>
        Array
    }
}
