/*
 * Writes at most one log entry describing why a licence status is unusable. The checks run in
 * priority order: a blacklisted evaluation key, then invalid bases, then any other non-functional
 * status. A functional status with neither of the first two reasons writes nothing. Each message
 * is a localized format string, filled with a key number or host name and, in the last two cases,
 * the localized invalidity reason.
 */
using System;
using System.Net;
using Enterprise.Common;
using Enterprise.Common.Licensing;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Licensing;

namespace BusinessRules.Scanning.Logging
{
    public static class LicenseLogHelper
    {
        public static void WriteToLog(IComponentLogger<LicensingEventType> componentLogger,
                                      LicensingStatusInfo licensingStatus,
                                      IResourceProvider resourceProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new {componentLogger, resourceProvider});
            if (licensingStatus.InvalidityReason == InvalidityReason.EvaluationKeyBlackListed)
            {
                // Filled with the active key number and Environment.MachineName, while the other
                // two branches use the DNS host name.
                string evaluationKeyBlacklistedMessage =
                    string.Format(
                        ResourcesStringsResourceProviderHelper.GetString_Licensing_BlacklistedLogMessage(
                            resourceProvider),
                        licensingStatus.ActiveKey.Number,
                        Environment.MachineName);

                componentLogger.Write(evaluationKeyBlacklistedMessage, LicensingEventType.InvalidKey);
            }
            else if (AreBasesInvalid(licensingStatus))
            {
                // Reached only when the key is not blacklisted. The bases check looks at the
                // reason alone, so DateTicks or BasesModified is logged here even when
                // IsFunctional is true.
                string basesInvalidMessage =
                    string.Format(
                        ResourcesStringsResourceProviderHelper.GetString_Licensing_BasesCorruptedLogMessage(
                            resourceProvider),
                        Dns.GetHostName(),
                        EnumValueLocalizer.GetLocalizedValue(licensingStatus.InvalidityReason, resourceProvider));

                componentLogger.Write(basesInvalidMessage, LicensingEventType.InvalidBases);
            }
            else if (!licensingStatus.IsFunctional)
            {
                string invalidLicenseMessage =
                    string.Format(
                        ResourcesStringsResourceProviderHelper.GetString_Licensing_ErrorLicenseLogMessage(
                            resourceProvider),
                        Dns.GetHostName(),
                        EnumValueLocalizer.GetLocalizedValue(licensingStatus.InvalidityReason, resourceProvider));

                // A blacklisted key and any other non-functional licence share the InvalidKey
                // event type; only the bases case uses InvalidBases.
                componentLogger.Write(invalidLicenseMessage, LicensingEventType.InvalidKey);
            }
        }

        private static bool AreBasesInvalid(LicensingStatusInfo licensingStatus)
        {
            return licensingStatus.InvalidityReason == InvalidityReason.DateTicks
                   || licensingStatus.InvalidityReason == InvalidityReason.BasesModified;
        }
    }
}
