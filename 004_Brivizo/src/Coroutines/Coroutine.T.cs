using System;
using System.Collections.Generic;

namespace Coroutines
{
    /// <summary>
    /// A coroutine whose routine yields values of type T.
    /// </summary>
    public class Coroutine<T> : Coroutine
    {
        readonly IEnumerable<T> routine;
        IEnumerator<T> enumerator;

        public Coroutine(IEnumerable<T> routine, bool rethrow = true) : base(rethrow)
        {
            this.routine = routine;
        }

        /// <summary>
        /// Runs the routine to its next yield and gives the value yielded. The step in which the
        /// routine ends, and any Resume after that, give default(T) with the coroutine dead.
        /// <paramref name="args"/> is taken for the <see cref="WrappedCoroutine{T}"/> shape; an
        /// enumerator routine has no way to read it.
        /// </summary>
        public CoResult<T> Resume(object args = null)
        {
            if (Status == CoStatus.Dead || Status == CoStatus.Running)
                return new CoResult<T>(default(T), Status);
            Status = CoStatus.Running;
            try
            {
                if (enumerator == null)
                    enumerator = routine.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    Status = CoStatus.Suspended;
                    return new CoResult<T>(enumerator.Current, Status);
                }
            }
            catch (Exception e)
            {
                Status = CoStatus.Dead;
                Error = e;
                Failed();
                if (Rethrow)
                    throw;
                return new CoResult<T>(default(T), Status);
            }
            Status = CoStatus.Dead;
            Ended();
            return new CoResult<T>(default(T), Status);
        }

        internal override void Step()
        {
            Resume();
        }

        public override void Dispose()
        {
            if (enumerator != null)
                enumerator.Dispose();
            Status = CoStatus.Dead;
        }
    }
}
