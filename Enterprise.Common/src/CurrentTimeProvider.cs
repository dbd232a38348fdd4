/*
 * Clock backed by the system: local time follows the machine's time zone and daylight saving,
 * while UTC does not.
 */
using System;

namespace Enterprise.Common
{
    /// <summary>
    /// The system clock.
    /// </summary>
    public sealed class CurrentTimeProvider : ICurrentTimeProvider
    {
        public DateTime GetCurrentLocalTime()
        {
            return DateTime.Now;
        }

        public DateTime GetCurrentUtcTime()
        {
            return DateTime.UtcNow;
        }
    }
}
