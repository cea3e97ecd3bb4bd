namespace System
{
    /// <summary>
    /// Selects the version of the unique string hash algorithm.
    /// </summary>
    public enum UniqueStringHash
    {
        /// <summary>
        /// The first version.
        /// </summary>
        V0 = 0,

        /// <summary>
        /// The latest version.
        /// </summary>
        Latest = V0,

        /// <summary>
        /// Any version may be used.
        /// </summary>
        DontCare = V0
    }
}
