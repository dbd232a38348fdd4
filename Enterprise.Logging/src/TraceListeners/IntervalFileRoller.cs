/*
 * File roller that rolls on a time interval, a size limit, or both, on top of FileRollerBase. The
 * next roll time is the current file's local creation time plus the configured interval. A write
 * is due to roll once its timestamp reaches that time. DateTime.MaxValue stands for never rolling
 * by time, whether because the interval is None or because the creation time cannot be read.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using Enterprise.Common;

namespace Enterprise.Logging.TraceListeners
{
    public sealed class IntervalFileRoller : FileRollerBase
    {
        private readonly FileRollerConfiguration _configuration;

        public IntervalFileRoller(
            FileRollerConfiguration configuration,
            ICurrentTimeProvider currentTimeProvider,
            IPathInfoProvider pathInfoProvider)
            :base(configuration, currentTimeProvider, pathInfoProvider)
        {
            this._configuration = configuration;
        }

        protected override bool IsRollEnabled()
        {
            // Rolling stays off only when there is no interval and the size limit is zero or less.
            return this._configuration.RollInterval != RollInterval.None || this._configuration.FileSizeLimitInKb > 0;
        }

        protected override DateTime CalculateNextRollDate()
        {
            if (this._configuration.RollInterval == RollInterval.None)
            {
                return DateTime.MaxValue;
            }

            try
            {
                var fileCreationTime = this.PathInfoProvider.GetLocalCreationTime(this.GetCurrentFile().Name);
                return this.CalculateNextRollDate(fileCreationTime);
            }
            catch (Exception)
            {
                // GetLocalCreationTime("%INVALID_TOKEN%\*") throws ArgumentException.
                // GetLocalCreationTime("F:\that\doesn't\exist.txt") throws InvalidOperationException 
                return DateTime.MaxValue;
            }
        }

        protected override bool CheckIsTimeRollNecessary(DateTime timestamp)
        {
            // Compares against the base class's NextRollTime; a timestamp exactly equal to it
            // already rolls.
            return this._configuration.RollInterval != RollInterval.None && timestamp.CompareTo(this.NextRollTime) >= 0;
        }

        /// <summary>
        /// Examples for a file created at 13:45: Hour gives 14:45 the same day, and Midnight gives
        /// 00:00 of the next day. Month keeps the day of the month where it exists and otherwise
        /// clamps to that month's last day.
        /// </summary>
        private DateTime CalculateNextRollDate(DateTime fileCreationTime)
        {
            switch (this._configuration.RollInterval)
            {
                case RollInterval.Minute:
                    return fileCreationTime.AddMinutes(1);
                case RollInterval.Hour:
                    return fileCreationTime.AddHours(1);
                case RollInterval.Day:
                    return fileCreationTime.AddDays(1);
                case RollInterval.Week:
                    return fileCreationTime.AddDays(7);
                case RollInterval.Month:
                    return fileCreationTime.AddMonths(1);
                case RollInterval.Year:
                    return fileCreationTime.AddYears(1);
                case RollInterval.Midnight:
                    return fileCreationTime.AddDays(1).Date;
                default:
                    return DateTime.MaxValue;
            }
        }
    }
}
