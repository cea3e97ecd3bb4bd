namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Specifies which members are available through reflection.
    /// </summary>
    public enum MemberReflectability
    {
        /// <summary>
        /// No members.
        /// </summary>
        None = 0,

        /// <summary>
        /// Public and protected members.
        /// </summary>
        PublicAndProtected = 1,

        /// <summary>
        /// All members except private ones.
        /// </summary>
        NonPrivate = 2,

        /// <summary>
        /// All members.
        /// </summary>
        All = 3
    }
}
