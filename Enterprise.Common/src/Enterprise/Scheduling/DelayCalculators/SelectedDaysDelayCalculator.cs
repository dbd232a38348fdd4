/*
 * Runs on the chosen weekdays at the start time; at least one day is required, so a run is always
 * found within a week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;

namespace Enterprise.Scheduling.DelayCalculators
{
    public class SelectedDaysDelayCalculator : DailyDelayCalculatorBase
    {
        private readonly DayOfWeek[] _days;

        public SelectedDaysDelayCalculator(TimeSpan startTime, IEnumerable<DayOfWeek> days)
            : base(startTime)
        {
            Guard.CheckNotNull(days, "days");
            // Copied, so later changes to the given sequence do not alter the schedule.
            _days = days.ToArray();
            Guard.CheckTrue(_days.Length > 0, "At least one day must be selected");
        }

        protected override bool IsRunDay(DateTime day)
        {
            return _days.Contains(day.DayOfWeek);
        }
    }
}
