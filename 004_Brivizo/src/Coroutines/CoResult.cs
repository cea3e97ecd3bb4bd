namespace Coroutines
{
    /// <summary>
    /// What one Resume gave: the value yielded and the state the coroutine was left in.
    /// </summary>
    public struct CoResult<T>
    {
        public CoResult(T returnValue, CoStatus status)
        {
            ReturnValue = returnValue;
            Status = status;
        }

        public T ReturnValue { get; private set; }

        public CoStatus Status { get; private set; }
    }
}
