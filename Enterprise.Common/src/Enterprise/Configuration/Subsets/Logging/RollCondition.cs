using Enterprise.Common.Utilities;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Configuration.Subsets.Logging
{
    /// <summary>
    /// When a log file is closed and the next one opened, beside the size limit.
    /// </summary>
    [EnumMappingType(typeof(RollInterval))]
    public enum RollCondition
    {
        [EnumMapping(RollInterval.None)] None,
        [EnumMapping(RollInterval.Hour)] Hourly,
        [EnumMapping(RollInterval.Midnight)] Daily,
        [EnumMapping(RollInterval.Week)] Weekly,
        [EnumMapping(RollInterval.Month)] Monthly
    }
}
