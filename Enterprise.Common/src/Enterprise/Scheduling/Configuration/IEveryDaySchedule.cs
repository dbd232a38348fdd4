using System;

namespace Enterprise.Scheduling.Configuration
{
    public interface IEveryDaySchedule
    {
        /// <summary>
        /// The time of day of the run.
        /// </summary>
        TimeSpan StartTime { get; }
    }
}
