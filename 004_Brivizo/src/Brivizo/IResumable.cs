using System.Collections.Generic;

namespace Brivizo
{
    /// <summary>
    /// This is an interface that uses an IEnumerable to implement cooperative multitasking using coroutines. This is useful for long-timespan
    /// actions that need to happen slowly over time. For example, a set of instructions that check for a file's availability every
    /// 10 seconds without blocking service. 
    /// </summary>
    public interface IResumable
    {
        /// <summary>
        /// Callers resume the task one step at a time by advancing the returned enumerator.
        /// </summary>
        IEnumerable<int> Start();
    }
}
