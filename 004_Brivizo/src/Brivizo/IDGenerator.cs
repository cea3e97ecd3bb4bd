using System.Threading;

namespace Brivizo
{
	/// <summary>
	/// Hands out IDs 1, 2, 3 ... in order; safe to call from several threads.
	/// </summary>
	public class IDGenerator
	{
		private int last;

		public IncrementalID GetID()
		{
			return new IncrementalID(Interlocked.Increment(ref last));
		}
	}
}
