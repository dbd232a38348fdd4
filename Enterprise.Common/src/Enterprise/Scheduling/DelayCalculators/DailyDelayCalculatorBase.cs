/*
 * Finds the next run by stepping a day at a time from today, trying the start time on each day and
 * asking the subclass whether that day counts; subclasses supply only the day test.
 */
using System;

namespace Enterprise.Scheduling.DelayCalculators
{
    /// <summary>
    /// Runs at a time of day on the days a subclass accepts.
    /// </summary>
    public abstract class DailyDelayCalculatorBase : IDelayCalculator
    {
        /// <summary>
        /// 62 days reach past the end of the next month, so a monthly run day is always found.
        /// </summary>
        private const int DaysToLookAhead = 62;
        private readonly TimeSpan _startTime;

        protected DailyDelayCalculatorBase(TimeSpan startTime)
        {
            // Only 00:00 up to just under 24:00 is accepted; a full day would fall on the next
            // date.
            if (startTime < TimeSpan.Zero || startTime >= TimeSpan.FromDays(1))
            {
                throw new ArgumentOutOfRangeException("startTime", startTime, "A time of day is needed");
            }
            _startTime = startTime;
        }

        public TimeSpan CalculateDelay(DateTime now)
        {
            for (int day = 0; day <= DaysToLookAhead; day++)
            {
                DateTime runTime = now.Date.AddDays(day) + _startTime;
                // Strictly later, so now 10:00 with start 09:00 skips today and gives tomorrow
                // 09:00, a delay of 23 hours.
                if (runTime > now && IsRunDay(runTime.Date))
                {
                    return runTime - now;
                }
            }
            throw new InvalidOperationException("The schedule has no run day");
        }

        protected abstract bool IsRunDay(DateTime day);
    }
}
