/*
 * Turns the schedules of the added providers into one-shot timers and starts the registered tasks
 * from them, each on a background thread held by its operator. Reschedule drops every timer and
 * arms one per schedule; a timer's callback runs the task when due and arms the next timer. One
 * lock guards timers, operators, providers and the disposed flag, and callbacks take it too, so a
 * callback whose timer was dropped does nothing. Each operator has a lock of its own for its
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Enterprise.Common;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling
{
    /// <summary>
    /// Runs each registered task on a thread of its own, at the times the schedules of its providers
    /// give or at once through the task's operator; a task still running is not started again.
    /// Dispose stops the schedules, aborts the running tasks and waits for them.
    /// </summary>
    public sealed class TaskManager : ITaskManager, IDisposable
    {
        /// <summary>
        /// A timer waits at most this long; a later run time is waited for in steps.
        /// </summary>
        private static readonly TimeSpan MaxTimerDelay = TimeSpan.FromDays(1);
        /// <summary>
        /// Shared by all operators; it decides which exceptions from a task are rethrown.
        /// </summary>
        private static readonly IJobExceptionHandlingStrategy ExceptionHandlingStrategy = new BackgroundTaskJobExceptionHandlingStrategy();

        private readonly object _lock = new object();
        private readonly ICurrentTimeProvider _currentTimeProvider;
        private readonly Dictionary<string, TaskOperator> _taskOperators = new Dictionary<string, TaskOperator>();
        private readonly List<ScheduleProviderBase> _scheduleProviders = new List<ScheduleProviderBase>();
        private readonly List<Timer> _timers = new List<Timer>();
        private bool _isDisposed;

        public TaskManager(ICurrentTimeProvider currentTimeProvider)
        {
            Guard.CheckNotNull(currentTimeProvider, "currentTimeProvider");

            _currentTimeProvider = currentTimeProvider;
        }

        public void RegisterTask(string taskId, ITask task)
        {
            AdvancedGuard.CheckValuesNotNull(new { taskId, task });

            // A second task with the same id makes Dictionary.Add throw ArgumentException.
            lock (_lock)
                _taskOperators.Add(taskId, new TaskOperator(taskId, task));
        }

        /// <summary>
        /// The provider's schedules are planned now and again each time it reports an update.
        /// </summary>
        public void AddScheduleProvider(ScheduleProviderBase scheduleProvider)
        {
            Guard.CheckNotNull(scheduleProvider, "scheduleProvider");

            lock (_lock)
                _scheduleProviders.Add(scheduleProvider);
            // An update from any provider replans every schedule of every provider, since
            // Reschedule rebuilds all timers.
            scheduleProvider.Updated += Reschedule;
            Reschedule();
        }

        public ITaskOperator GetTaskOperator(string taskId)
        {
            Guard.CheckNotNull(taskId, "taskId");

            lock (_lock)
            {
                TaskOperator taskOperator;
                if (!_taskOperators.TryGetValue(taskId, out taskOperator))
                {
                    throw new ArgumentException("No task is registered under the id " + taskId, "taskId");
                }
                return taskOperator;
            }
        }

        public void Dispose()
        {
            List<TaskOperator> taskOperators;
            lock (_lock)
            {
                _isDisposed = true;
                ClearTimers();
                taskOperators = _taskOperators.Values.ToList();
            }
            // Stopping waits for running tasks, so it happens outside the lock, keeping timer
            // callbacks and GetTaskOperator from waiting on a task.
            taskOperators.ForEach(taskOperator => taskOperator.Stop());
        }

        private void Reschedule()
        {
            lock (_lock)
            {
                // Timers are dropped even after disposal, so nothing stays armed once Dispose has
                // run.
                ClearTimers();
                if (_isDisposed)
                {
                    return;
                }
                DateTime now = _currentTimeProvider.GetCurrentLocalTime();
                foreach (TaskSchedule schedule in _scheduleProviders.SelectMany(provider => provider.TaskSchedules))
                {
                    // A calculator that finds no run day throws here, inside the lock.
                    StartTimer(schedule, now + schedule.DelayCalculator.CalculateDelay(now));
                }
            }
        }

        private void ClearTimers()
        {
            _timers.ForEach(timer => timer.Dispose());
            _timers.Clear();
        }

        private void StartTimer(TaskSchedule schedule, DateTime runTime)
        {
            Timer timer = null;
            // A timer built without a due time cannot fire until Change below, by which point it
            // is in the list and the captured variable holds it.
            timer = new Timer(state => OnTimer(schedule, timer, runTime));
            _timers.Add(timer);
            TimeSpan delay = runTime - _currentTimeProvider.GetCurrentLocalTime();
            // Clamped to zero and one day: a run three days ahead fires after one day, and
            // OnTimer, seeing it early, waits again.
            timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : (delay > MaxTimerDelay ? MaxTimerDelay : delay),
                         Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs the task when its time has come and plans the next run from that time; a timer that
        /// fired early only waits again.
        /// </summary>
        private void OnTimer(TaskSchedule schedule, Timer timer, DateTime runTime)
        {
            lock (_lock)
            {
                // A callback already queued when ClearTimers disposed its timer still runs; not
                // finding the timer, it stops here.
                if (!_timers.Remove(timer))
                {
                    return;
                }
                timer.Dispose();
                if (_currentTimeProvider.GetCurrentLocalTime() < runTime)
                {
                    StartTimer(schedule, runTime);
                    return;
                }
                TaskOperator taskOperator;
                if (_taskOperators.TryGetValue(schedule.TaskId, out taskOperator))
                {
                    // Run only starts a thread, so the lock is held briefly; an id with no
                    // registered task is skipped but keeps its schedule.
                    taskOperator.Run(TaskStartReason.Scheduled);
                }
                // Planned from runTime, not now: daily 09:00 firing at 09:00:00.02 gives tomorrow
                // 09:00; a next time already past fires at once.
                StartTimer(schedule, runTime + schedule.DelayCalculator.CalculateDelay(runTime));
            }
        }

        private sealed class TaskOperator : ITaskOperator
        {
            private readonly string _taskId;
            private readonly ITask _task;
            private readonly object _lock = new object();
            private Thread _thread;
            private bool _isStopped;

            public TaskOperator(string taskId, ITask task)
            {
                _taskId = taskId;
                _task = task;
            }

            public void Run(TaskStartReason taskStartReason)
            {
                lock (_lock)
                {
                    if (_isStopped)
                    {
                        throw new ObjectDisposedException(typeof(TaskManager).Name);
                    }
                    // A task still running is not started again, and this request is dropped.
                    if (_thread != null && _thread.IsAlive)
                    {
                        return;
                    }
                    // Background, so it does not keep the process alive; named by the task id.
                    _thread = new Thread(() => Execute(taskStartReason)) { IsBackground = true, Name = _taskId };
                    _thread.Start();
                }
            }

            public void Stop()
            {
                Thread thread;
                lock (_lock)
                {
                    // Set first so no later Run starts a thread, which makes the thread read here
                    // the last one.
                    _isStopped = true;
                    thread = _thread;
                }
                if (thread == null)
                {
                    return;
                }
                // Called even when the thread has ended; Join then returns at once.
                _task.TryAbort();
                thread.Join();
            }

            private void Execute(TaskStartReason taskStartReason)
            {
                try
                {
                    _task.Execute(taskStartReason);
                }
                catch (Exception exception)
                {
                    ExceptionHandlingStrategy.NotifyOnException(exception);
                    // A rethrown exception is unhandled on this thread.
                    if (ExceptionHandlingStrategy.ShouldRethrow(exception))
                    {
                        throw;
                    }
                }
            }
        }
    }
}
