using System;

namespace Coroutines
{
    /// <summary>
    /// A routine that runs one step per Resume: each step runs the enumerator to its next
    /// yield. The routine does not start before the first Resume, and nothing resumes it but
    /// its owner (or a <see cref="CoroutinePool"/> it was added to).
    /// </summary>
    public abstract class Coroutine : IDisposable
    {
        protected Coroutine(bool rethrow)
        {
            Rethrow = rethrow;
        }

        /// <summary>
        /// Whether an exception thrown by the routine reaches the caller of Resume. Either way
        /// the coroutine is dead afterwards and <see cref="OnError"/> runs.
        /// </summary>
        public bool Rethrow { get; private set; }

        public CoStatus Status { get; protected set; }

        /// <summary>
        /// The exception that ended the routine, if one did.
        /// </summary>
        public Exception Error { get; protected set; }

        /// <summary>
        /// Runs when the routine reaches its end.
        /// </summary>
        public event OnEndHandler OnEnd;

        /// <summary>
        /// Runs when the routine throws.
        /// </summary>
        public event OnErrorHandler OnError;

        protected void Ended()
        {
            if (OnEnd != null)
                OnEnd(this);
        }

        protected void Failed()
        {
            if (OnError != null)
                OnError(this);
        }

        /// <summary>
        /// One step, as Resume does, with the yielded value dropped.
        /// </summary>
        internal abstract void Step();

        /// <summary>
        /// Stops the routine where it is; it is dead afterwards.
        /// </summary>
        public abstract void Dispose();

        public static Coroutine<T> Create<T>(System.Collections.Generic.IEnumerable<T> routine, bool rethrow = true)
        {
            return new Coroutine<T>(routine, rethrow);
        }
    }
}
