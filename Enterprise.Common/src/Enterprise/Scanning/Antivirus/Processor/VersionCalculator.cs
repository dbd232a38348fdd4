using System;

namespace Enterprise.Scanning.Antivirus.Processor
{
    /// <summary>
    /// Turns the issue date of the antivirus bases into the stamp a scanned message carries.
    /// </summary>
    public static class VersionCalculator
    {
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1);

        /// <summary>
        /// The seconds from 1 January 2000 to the issue date (at least 1), so later bases give a
        /// larger stamp; no date gives 0.
        /// </summary>
        public static uint CalculateVersion(DateTime? issueDate)
        {
            if (!issueDate.HasValue)
            {
                return 0;
            }
            double seconds = (issueDate.Value - Epoch).TotalSeconds;
            return (uint)Math.Max(1, Math.Min(uint.MaxValue, seconds));
        }
    }
}
