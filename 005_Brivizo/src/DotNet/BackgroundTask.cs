using System.Threading;

namespace Brivizo.DotNet
{
	public delegate void BackgroundFunction(params object[] args);

	/// <summary>
	/// A function queued on a TaskPool with its arguments; the worker thread takes on the task's
	/// priority while it runs.
	/// </summary>
	public class BackgroundTask
	{
		public readonly BackgroundFunction Function;
		public readonly ThreadPriority Priority;
		public readonly object[] Arguments;

		public BackgroundTask(BackgroundFunction function, ThreadPriority priority, object[] args)
		{
			Function = function;
			Priority = priority;
			Arguments = args;
		}
	}
}
