/*
 * Settings for a run at one time of day on chosen weekdays.
 */
using System;
using System.Collections.Generic;

namespace Enterprise.Scheduling.Configuration
{
    public interface ISelectedDaysSchedule
    {
        TimeSpan StartTime { get; }

        IEnumerable<DayOfWeek> Days { get; }
    }
}
