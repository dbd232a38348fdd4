/*
 * Turns newly assigned lower-age-limit settings into a registry write. The setter-only property
 * computes the limit from the injected clock and stores it at once, keeping no copy of the
 * settings.
 */
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common;

namespace BusinessRules.Antivirus.BackgroundScanning
{
    public class AgeLimitUpdater
    {
        private readonly ICurrentTimeProvider _currentTimeProvider;


        public AgeLimitUpdater(ICurrentTimeProvider currentTimeProvider)
        {
            AdvancedGuard.CheckValuesNotNull(currentTimeProvider);

            _currentTimeProvider = currentTimeProvider;
        }

        public IVsapiBackgroundScanningLowerAgeLimitSettings AgeLimitSettings
        {
            set
            {
                BackgroundScanningRegistryUtils.WriteBackgroundScanningLowerAgeLimit(
                    Guard.GetNotNull(value, "value"), _currentTimeProvider);
            }
        }
    }
}
