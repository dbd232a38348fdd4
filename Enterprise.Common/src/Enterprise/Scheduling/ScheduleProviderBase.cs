/*
 * Keeps the list of task schedules behind its own lock and announces changes through Updated. A
 * subclass clears and refills the list, then calls RaiseUpdated; a listener such as the task
 * manager rereads TaskSchedules and plans again. The static helpers turn the three kinds of
 * schedule settings into delay calculators.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common;
using Enterprise.Scheduling.Configuration;
using Enterprise.Scheduling.DelayCalculators;

namespace Enterprise.Scheduling
{
    /// <summary>
    /// Holds the task schedules a subclass sets up and tells listeners when they change.
    /// </summary>
    public abstract class ScheduleProviderBase
    {
        /// <summary>
        /// The list is also the lock object for every access to it.
        /// </summary>
        private readonly List<TaskSchedule> _taskSchedules = new List<TaskSchedule>();

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event Action Updated = delegate { };

        public IEnumerable<TaskSchedule> TaskSchedules
        {
            get
            {
                // A copy, so callers enumerate it without holding the lock.
                lock (_taskSchedules)
                    return _taskSchedules.ToArray();
            }
        }

        protected void ClearTaskSchedules()
        {
            lock (_taskSchedules)
                _taskSchedules.Clear();
        }

        protected void AddTaskSchedules(params TaskSchedule[] taskSchedules)
        {
            AdvancedGuard.CheckValuesNotNull(new { taskSchedules });
            lock (_taskSchedules)
                _taskSchedules.AddRange(taskSchedules);
        }

        /// <summary>
        /// Handlers run on the caller's thread, outside the list's lock.
        /// </summary>
        protected void RaiseUpdated()
        {
            Updated();
        }

        /// <summary>
        /// The calculator constructors throw on a start time outside one day or a bad day setting.
        /// </summary>
        protected static IDelayCalculator CreateDelayCalculator(IEveryDaySchedule schedule)
        {
            Guard.CheckNotNull(schedule, "schedule");
            return new EveryDayDelayCalculator(schedule.StartTime);
        }

        protected static IDelayCalculator CreateDelayCalculator(ISelectedDaysSchedule schedule)
        {
            Guard.CheckNotNull(schedule, "schedule");
            return new SelectedDaysDelayCalculator(schedule.StartTime, schedule.Days);
        }

        protected static IDelayCalculator CreateDelayCalculator(IMonthlySchedule schedule)
        {
            Guard.CheckNotNull(schedule, "schedule");
            return new MonthlyDelayCalculator(schedule.StartTime, schedule.DayOfMonth);
        }
    }
}
