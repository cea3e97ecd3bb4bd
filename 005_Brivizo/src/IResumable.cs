using System.Collections.Generic;

namespace Brivizo
{
    /// <summary>
    /// A resumable object
    /// </summary>
    public interface IResumable
    {
        /// <summary>
        /// Start the resumable object
        /// </summary>
        IEnumerable<int> Start();
    }
}
