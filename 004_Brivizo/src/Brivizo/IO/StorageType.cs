namespace Brivizo.IO
{
    /// <summary>
    /// Represents the type of data stored by the DiskStorage APIs. Used internally
    /// by the library, not visible to the user.
    /// </summary>
    public enum StorageType
    {
        /// <summary>
        /// A string in UTF-16.
        /// </summary>
        Text = 0,

        /// <summary>
        /// A byte array.
        /// </summary>
        Binary = 1,

        /// <summary>
        /// A JSON serialized object.
        /// </summary>
        Object = 2,

        // For future use, maximum accounted for by using 4 bits.
        /// <summary>
        /// Reserved.
        /// </summary>
        Reserved = 15
    }
}
