/*
 * Roller settings plus the RollInterval that IntervalFileRoller uses to time its rolls.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    public class FileRollerConfiguration : FileRollerConfigurationBase
    {
        public RollInterval RollInterval { get; set; }
    }
}
