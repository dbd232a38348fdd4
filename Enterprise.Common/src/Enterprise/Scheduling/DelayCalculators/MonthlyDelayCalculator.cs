/*
 * Runs once a month on a given day, moved to the last day when the month is shorter.
 */
using System;

namespace Enterprise.Scheduling.DelayCalculators
{
    public class MonthlyDelayCalculator : DailyDelayCalculatorBase
    {
        private readonly int _dayOfMonth;

        public MonthlyDelayCalculator(TimeSpan startTime, int dayOfMonth)
            : base(startTime)
        {
            if (dayOfMonth < 1 || dayOfMonth > 31)
            {
                throw new ArgumentOutOfRangeException("dayOfMonth", dayOfMonth, "A day of month is 1 to 31");
            }
            _dayOfMonth = dayOfMonth;
        }

        protected override bool IsRunDay(DateTime day)
        {
            // Day 31 in February 2023 gives Min(31, 28) = 28, so the 28th is accepted.
            return day.Day == Math.Min(_dayOfMonth, DateTime.DaysInMonth(day.Year, day.Month));
        }
    }
}
