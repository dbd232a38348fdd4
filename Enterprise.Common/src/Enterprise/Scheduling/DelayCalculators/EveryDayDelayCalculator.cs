/*
 * Accepts every day, so the run is today at the start time if still ahead, else tomorrow.
 */
using System;

namespace Enterprise.Scheduling.DelayCalculators
{
    public class EveryDayDelayCalculator : DailyDelayCalculatorBase
    {
        public EveryDayDelayCalculator(TimeSpan startTime)
            : base(startTime)
        {
        }

        protected override bool IsRunDay(DateTime day)
        {
            return true;
        }
    }
}
