using System;

namespace Enterprise.Scheduling.Configuration
{
    public interface IMonthlySchedule
    {
        TimeSpan StartTime { get; }

        /// <summary>
        /// 1 to 31; in a shorter month the run is on its last day.
        /// </summary>
        int DayOfMonth { get; }
    }
}
