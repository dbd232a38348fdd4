/*
 * Logger settings with a RollInterval; FileRollerHelpers turns them into both the roller and the
 * listener configurations.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    public sealed class IntervalFileRollingLoggerConfiguration : FileRollingLoggerConfigurationBase
    {
        public RollInterval RollInterval { get; set; }
    }
}
