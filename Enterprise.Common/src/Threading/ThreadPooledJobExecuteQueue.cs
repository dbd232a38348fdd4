using System;
using System.Collections.Generic;
using System.Threading;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// Runs the jobs one after another, in the order added, on thread pool threads. Dispose waits
    /// for the running job; with ExecuteAllOnDispose it also waits for the queued ones, otherwise
    /// they are dropped.
    /// </summary>
    [Concurrent]
    public sealed class ThreadPooledJobExecuteQueue : IJobExecuter
    {
        private readonly object _lock = new object();
        private readonly Queue<Job> _jobs = new Queue<Job>();
        private readonly JobExecuterCleanupBehaviour _cleanupBehaviour;
        private bool _running;
        private bool _disposed;

        public ThreadPooledJobExecuteQueue()
            : this(JobExecuterCleanupBehaviour.ForgetTasksOnDispose)
        {
        }

        public ThreadPooledJobExecuteQueue(JobExecuterCleanupBehaviour cleanupBehaviour)
        {
            _cleanupBehaviour = cleanupBehaviour;
        }

        public void Add(Job job)
        {
            job.CheckNotNull("job");

            lock (_lock)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                _jobs.Enqueue(job);
                if (_running)
                {
                    return;
                }
                _running = true;
            }
            ThreadPool.QueueUserWorkItem(_ => RunNext());
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
                if (_cleanupBehaviour == JobExecuterCleanupBehaviour.ForgetTasksOnDispose)
                {
                    _jobs.Clear();
                }
                while (_running)
                {
                    Monitor.Wait(_lock);
                }
            }
        }

        /// <summary>
        /// Runs one job and queues the next run, so a failing job does not stop the queue.
        /// </summary>
        private void RunNext()
        {
            Job job;
            lock (_lock)
            {
                if (_jobs.Count == 0)
                {
                    _running = false;
                    Monitor.PulseAll(_lock);
                    return;
                }
                job = _jobs.Dequeue();
            }
            try
            {
                job();
            }
            finally
            {
                ThreadPool.QueueUserWorkItem(_ => RunNext());
            }
        }
    }
}
