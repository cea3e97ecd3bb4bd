namespace Brivizo.Easing
{
    /// <summary>
    /// Represents the easing mode for constructing an easing out from
    /// either and Ease In or Out.
    /// </summary>
    public enum EaseMode
    {
        /// <summary>
        /// Ease out in the end.
        /// </summary>
        Out,

        /// <summary>
        /// Ease in at the start.
        /// </summary>
        In,

        /// <summary>
        /// Ease in at the start and out into the end.
        /// </summary>
        InOut,

        /// <summary>
        /// Ease out at the start and into the end.
        /// </summary>
        OutIn
    }
}
