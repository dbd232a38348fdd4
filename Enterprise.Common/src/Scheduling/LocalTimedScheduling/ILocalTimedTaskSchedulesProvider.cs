/*
 * Supplies local timed task schedules as an enumerable sequence and raises a parameterless
 * SchedulesUpdated event.
 */
using System;
using System.Collections.Generic;

namespace Enterprise.Common.Scheduling.LocalTimedScheduling
{
    public interface ILocalTimedTaskSchedulesProvider
    {
        IEnumerable<LocalTimedTaskSchedule> TaskSchedules { get; }

        event Action SchedulesUpdated;
    }
}
