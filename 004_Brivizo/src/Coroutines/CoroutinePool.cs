using System.Collections.Generic;

namespace Coroutines
{
    /// <summary>
    /// Coroutines that are resumed together, once per ResumeAll, in the order added; dead ones
    /// are dropped.
    /// </summary>
    public class CoroutinePool
    {
        readonly List<Coroutine> coroutines = new List<Coroutine>();

        public void Add(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
        }

        /// <summary>
        /// Coroutines added while this runs are first resumed by the next call.
        /// </summary>
        public void ResumeAll()
        {
            foreach (var coroutine in coroutines.ToArray())
                if (coroutine.Status != CoStatus.Dead)
                    coroutine.Step();
            coroutines.RemoveAll(c => c.Status == CoStatus.Dead);
        }
    }
}
