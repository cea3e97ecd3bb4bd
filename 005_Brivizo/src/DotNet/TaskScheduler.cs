/*
 * Routes tasks to separate TaskPool instances keyed by a task type. A general pool created up
 * front is keyed by default(T). Tasks queued without a type go to that pool, and tasks queued
 * without a priority run at BelowNormal. Each key can be registered once, and Stop stops the pools
 * one after another.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Brivizo.DotNet
{
    public class DuplicateTaskPoolException : Exception
    {
        public DuplicateTaskPoolException()
        {
        }

        public DuplicateTaskPoolException(string message) : base(message)
        {
        }

        public DuplicateTaskPoolException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class TaskScheduler<T>
    {
        private Dictionary<T, TaskPool> taskPools;

        public TaskScheduler(int numberOfGenericThreads = 6)
        {
            taskPools = new Dictionary<T, TaskPool>();
            // For an enum key this is the member with value zero, so that member cannot be
            // registered again with AddTaskPool.
            taskPools[default(T)] = new TaskPool(numberOfGenericThreads);
        }

        /// <summary>
        /// Throws DuplicateTaskPoolException rather than replacing an existing pool, including the
        /// general one.
        /// </summary>
        public void AddTaskPool(T taskType, int maxThreads)
        {
            if (taskPools.ContainsKey(taskType))
            {
                throw new DuplicateTaskPoolException("Duplicate pool of type " + taskType.ToStringInvariant() + " detected.");
            }

            taskPools[taskType] = new TaskPool(maxThreads);
        }

        public void AddTaskPool(T taskType, TaskPool pool)
        {
            if (taskPools.ContainsKey(taskType))
            {
                throw new DuplicateTaskPoolException("Duplicate pool of type " + taskType.ToStringInvariant() + " detected.");
            }

            taskPools[taskType] = pool;
        }

        public void QueueTask(BackgroundFunction function, params object[] args)
        {
            QueueTask(function, ThreadPriority.BelowNormal, args);
        }

        public void QueueTask(BackgroundFunction function, ThreadPriority priority, params object[] args)
        {
            QueueTask(default(T), function, priority, args);
        }

        public void QueueTask(T taskType, BackgroundFunction function, params object[] args)
        {
            QueueTask(taskType, function, ThreadPriority.BelowNormal, args);
        }

        public void QueueTask(T taskType, BackgroundFunction function, ThreadPriority priority, params object[] args)
        {
            QueueTask(taskType, new BackgroundTask(function, priority, args));
        }

        public void QueueTask(T taskType, BackgroundTask task)
        {
            // An unregistered type throws KeyNotFoundException from the dictionary lookup.
            taskPools[taskType].QueueTask(task);
        }

        /// <summary>
        /// Each pool's Stop blocks until its workers exit, so this returns only after all pools
        /// have stopped.
        /// </summary>
        public void Stop()
        {
            foreach (var pool in taskPools.Values)
            {
                pool.Stop();
            }
        }

        public TaskPool GetPool(T taskType)
        {
            return taskPools[taskType];
        }
    }
}
