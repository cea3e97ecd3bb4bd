namespace Brivizo
{
    /// <summary>
    /// Selects a rounding style for values.
    /// </summary>
    public enum RoundingStyle
    {
        /// <summary>
        /// Round using the most common 2-digit rule in energy applications. 
        /// </summary>
        Default,

        /// <summary>
        /// Round using a bankers rounding styles.
        /// </summary>
        Bankers,

        /// <summary>
        /// Round using an aggressive method.
        /// </summary>
        AwayFromZero
    }
}
