/*
 * Schedules one-shot actions on System.Threading.Timer callbacks and tracks the pending jobs in a
 * set guarded by its own lock. Execute and Cancel both claim a job by removing it from that set,
 * and whichever succeeds first owns it. Only the owner disposes the timer, so an action runs at
 * most once and never after it has been cancelled. Dispose marks the executer and cancels a
 * snapshot of the pending jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// Runs each job once, on a thread pool thread, when its delay has passed; a job's exception is
    /// traced. Dispose cancels the jobs not yet started.
    /// </summary>
    [Concurrent]
    public sealed class DelayedJobExecuter : IDelayedJobExecuter, IDisposable
    {
        private readonly IJobExceptionHandlingStrategy _exceptionHandlingStrategy = new BackgroundTaskJobExceptionHandlingStrategy();
        /// <summary>
        /// Holds the jobs whose timer is armed and that have neither run nor been cancelled.
        /// </summary>
        private readonly HashSet<DelayedJob> _jobs = new HashSet<DelayedJob>();
        private bool _isDisposed;

        public ICancelableDelayedJob AddDelayedJob(TimeSpan delay, Action action)
        {
            Guard.CheckNotNull(action, "action");

            var job = new DelayedJob(this, action);
            lock (_jobs)
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                // Negative delays are clamped to zero, which Timer.Change accepts. Arming and
                // adding happen under one lock, and Execute needs that lock to remove the job, so
                // even a zero delay cannot run before the job is in the set.
                job.Start(delay < TimeSpan.Zero ? TimeSpan.Zero : delay);
                _jobs.Add(job);
            }
            return job;
        }

        public void Dispose()
        {
            List<DelayedJob> jobs;
            lock (_jobs)
            {
                _isDisposed = true;
                // Cancel runs on a copy, after the lock is released, because each Cancel removes
                // jobs from the set that would otherwise be enumerated.
                jobs = _jobs.ToList();
            }
            jobs.ForEach(job => job.Cancel());
        }

        private bool Remove(DelayedJob job)
        {
            lock (_jobs)
                return _jobs.Remove(job);
        }

        private sealed class DelayedJob : ICancelableDelayedJob
        {
            private readonly DelayedJobExecuter _executer;
            private readonly Action _action;
            private readonly Timer _timer;

            public DelayedJob(DelayedJobExecuter executer, Action action)
            {
                _executer = executer;
                _action = action;
                _timer = new Timer(state => Execute());
            }

            public void Start(TimeSpan delay)
            {
                _timer.Change(delay, Timeout.InfiniteTimeSpan);
            }

            public void Cancel()
            {
                if (_executer.Remove(this))
                {
                    _timer.Dispose();
                }
            }

            private void Execute()
            {
                if (!_executer.Remove(this))
                {
                    return;
                }
                _timer.Dispose();
                try
                {
                    _action();
                }
                catch (Exception exception)
                {
                    _executer._exceptionHandlingStrategy.NotifyOnException(exception);
                    if (_executer._exceptionHandlingStrategy.ShouldRethrow(exception))
                    {
                        throw;
                    }
                }
            }
        }
    }
}
