/*
 * Runs queued work on a fixed set of background threads that share a lock-free queue and one
 * auto-reset event. QueueTask enqueues a task and signals the event. Each worker waits on the
 * event only when the queue looks empty, then dequeues and runs one task at that task's priority.
 * Stop raises a flag and keeps signalling until every worker has left its loop, and Join keeps
 * signalling while any task is running. With zero threads, tasks run synchronously inside
 * QueueTask.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Brivizo.DotNet
{
    public class TaskPool
    {
        protected int numThreads;
        private List<Thread> threads;
        private EventWaitHandle waitHandle;
        private volatile bool stopped;
        /// <summary>
        /// Number of workers currently inside PerformTask. Stop waits for this to reach zero.
        /// </summary>
        private long threadCount;
        /// <summary>
        /// Number of tasks executing right now. Join waits for this to reach zero.
        /// </summary>
        private long activeThreadCount;
        private LockFreeQueue<BackgroundTask> queuedTasks;

        public TaskPool(int numberOfThreads = 6, CultureInfo culture = null)
        {
            if (culture == null)
            {
                culture = CultureInfo.InvariantCulture;
            }

            queuedTasks = new LockFreeQueue<BackgroundTask>();
            // Auto-reset, so each Set releases at most one waiting worker, which is why Stop and
            // Join signal in a loop.
            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            numThreads = numberOfThreads;
            threads = new List<Thread>(numThreads);

            for (int i = 0; i < numThreads; i++)
            {
                var thread = new Thread(PerformTask);
                thread.Priority = ThreadPriority.BelowNormal;
                thread.CurrentCulture = culture;
                thread.IsBackground = true;
                // Added before Start so that the worker can look itself up by the index passed to
                // it.
                threads.Add(thread);
                thread.Start(i);
            }
        }

        public virtual void QueueTask(BackgroundTask task)
        {
            if (numThreads > 0)
            {
                queuedTasks.Enqueue(task);
                waitHandle.Set();
            }
            else
            {
                // If this is a zero-thread pool, execute on the current thread.
                ExecuteTask(task, null);
            }
        }

        private void PerformTask(object data)
        {
            int threadIndex = (int)data;
            Thread thread = threads[threadIndex];
            Interlocked.Increment(ref threadCount);

            while (!stopped)
            {
                // Wait for signal if queue is empty right now.
                if (queuedTasks.IsEmpty)
                {
                    waitHandle.WaitOne();
                }
                // Execute pending tasks until empty or stopped.
                if (!stopped)
                {
                    BackgroundTask task = queuedTasks.Dequeue();
                    ExecuteTask(task, thread);
                }
            }

            Interlocked.Decrement(ref threadCount);
        }

        protected void ExecuteTask(BackgroundTask task, Thread thread)
        {
            // A null task is skipped without touching the counters.
            if (task != null)
            {
                // Many of the tasks that are executed may be prioritized.  Make sure
                // we match the thread's priority to the current task while we execute it.
                if (thread != null && thread.Priority != task.Priority)
                {
                    // The thread keeps this priority after the task ends, until a later task
                    // changes it.
                    thread.Priority = task.Priority;
                }

                Interlocked.Increment(ref activeThreadCount);
                task.Function(task.Arguments);
                Interlocked.Decrement(ref activeThreadCount);
            }
        }

        public void Stop()
        {
            stopped = true;
            // Tasks still queued when stopped is set are not started. The 10 ms sleep gives woken
            // workers time to exit.
            while (Interlocked.Read(ref threadCount) > 0)
            {
                waitHandle.Set();
                Thread.Sleep(10);
            }
        }

        public void Join()
        {
            while (Interlocked.Read(ref activeThreadCount) > 0)
            {
                waitHandle.Set();
                Thread.Sleep(0);
            }
        }
    }
}
