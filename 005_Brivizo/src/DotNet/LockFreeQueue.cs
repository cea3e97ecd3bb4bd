using System.Collections.Concurrent;

namespace Brivizo.DotNet
{
	/// <summary>
	/// A first-in first-out queue that any number of threads may fill and empty at once without
	/// locks. Dequeue on an empty queue gives default(T) instead of throwing.
	/// </summary>
	public class LockFreeQueue<T>
	{
		readonly ConcurrentQueue<T> queue = new ConcurrentQueue<T>();

		public void Enqueue(T item)
		{
			queue.Enqueue(item);
		}

		public T Dequeue()
		{
			T item;
			queue.TryDequeue(out item);
			return item;
		}

		public bool IsEmpty
		{
			get { return queue.IsEmpty; }
		}
	}
}
