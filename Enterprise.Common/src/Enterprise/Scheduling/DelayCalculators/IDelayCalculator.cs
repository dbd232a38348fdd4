using System;

namespace Enterprise.Scheduling.DelayCalculators
{
    public interface IDelayCalculator
    {
        /// <summary>
        /// The time from now to the next run, which is always later than now.
        /// </summary>
        TimeSpan CalculateDelay(DateTime now);
    }
}
