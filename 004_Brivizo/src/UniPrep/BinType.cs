namespace UniPrep
{
    /// <summary>
    /// Represents a binary logical operator in a condition.
    /// </summary>
    public enum BinType
    {
        /// <summary>
        /// Logical and.
        /// </summary>
        And = 0,

        /// <summary>
        /// Logical or.
        /// </summary>
        Or = 1
    }
}
