namespace Brivizo.Tweening
{
    /// <summary>
    /// Represents the playback state of a tween.
    /// </summary>
    public enum TweenState
    {
        /// <summary>
        /// The tween is not running.
        /// </summary>
        Stopped = 0,

        /// <summary>
        /// The tween is running.
        /// </summary>
        Playing = 1,

        /// <summary>
        /// The tween is paused.
        /// </summary>
        Paused = 2,

        /// <summary>
        /// Another name for Stopped, the state a tween ends in.
        /// </summary>
        Completed = Stopped,

        /// <summary>
        /// Another name for Stopped, the state a tween ends in.
        /// </summary>
        Finished = Stopped
    }
}
