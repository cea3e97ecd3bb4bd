namespace Brivizo.Easing
{
    /// <summary>
    /// Represents a normalized easing function interface.
    /// </summary>
    public interface IEasing
    {
        /// <summary>
        /// Maps an input this easing map returning a new progress value
        /// within 0-1 representing the mapped progression in the value.
        /// </summary>
        /// <param name="progress">The progress within 0-1.</param>
        /// <returns>Remapped progress within 0-1.</returns>
        double Ease(double progress);

        /// <summary>
        /// Maps an input this easing map returning a new progress value
        /// within 0-1 representing the mapped progression in the value.
        /// </summary>
        /// <param name="progress">The progress within 0-1.</param>
        /// <returns>Remapped progress within 0-1.</returns>
        float EaseF(double progress);
    }
}
