namespace Coroutines
{
    public enum CoStatus
    {
        /// <summary>
        /// Suspended is 0, so a default-initialised CoStatus reads as Suspended.
        /// </summary>
        Suspended = 0,
        Waiting,
        Running,
        Dead,
        /// <summary>
        /// Another name for Dead: the routine has run to its end.
        /// </summary>
        Finished = Dead
    }
    public enum CoWaitType
    {
        None = 0,
        Time,
        Until,
        While
    }
    public delegate void OnEndHandler(Coroutine co);
    public delegate void OnErrorHandler(Coroutine co);
    public delegate CoResult<T> WrappedCoroutine<T>(object args = null);
}
