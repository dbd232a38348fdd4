/*
 * Rolls log files at local midnight: rolling is always enabled, the next roll time is the start of
 * the following day, and a time roll is due once a timestamp passes it.
 */
using System;
using Enterprise.Common;

namespace Enterprise.Logging.TraceListeners
{
    public class DailyFileRoller : FileRollerBase
    {
        public DailyFileRoller(FileRollerConfigurationBase configuration, ICurrentTimeProvider currentTimeProvider, IPathInfoProvider pathInfoProvider)
            : base(configuration, currentTimeProvider, pathInfoProvider)
        {
        }

        protected override bool IsRollEnabled()
        {
            return true;
        }

        protected override DateTime CalculateNextRollDate()
        {
            var now = CurrentTimeProvider.GetCurrentLocalTime();
            // For example, at 14:30 the next roll falls at 00:00 of the following day.
            return now.Date.AddDays(1);
        }

        protected override bool CheckIsTimeRollNecessary(DateTime timestamp)
        {
            // Strictly later: a write stamped exactly at the roll time still goes to the current
            // file.
            return NextRollTime < timestamp;
        }
    }
}
