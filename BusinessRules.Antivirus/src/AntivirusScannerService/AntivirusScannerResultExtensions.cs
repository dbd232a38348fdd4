/*
 * Answers questions about a scan result by looking at the types of its events: which threat names
 * were detected, and whether any corruption or password-protection event occurred. Each method
 * null-checks the result before reading EngineEvents.
 */
using System.Linq;
using Enterprise.Common.Collections;


namespace BusinessRules.Antivirus.AntivirusScannerService
{
    public static class AntivirusScannerResultExtensions
    {
        /// <summary>
        /// Threat names are taken in event order and joined with ";", with duplicates kept. For
        /// example, detections named A, B and A give "A;B;A".
        /// </summary>
        public static string GetFoundViruses(this AntivirusScannerResult antivirusScannerResult)
        {
            Enterprise.Common.AdvancedGuard.CheckValuesNotNull(new { AntivirusScannerResult = antivirusScannerResult });

            return antivirusScannerResult.EngineEvents.OfType<EngineEvents.ThreatDetectedEvent>()
                .Select(engineEvent => engineEvent.ThreatName)
                .JoinToString(";");
        }

        public static bool CorruptedObjectFound(this AntivirusScannerResult antivirusScannerResult)
        {
            Enterprise.Common.AdvancedGuard.CheckValuesNotNull(new { AntivirusScannerResult = antivirusScannerResult });

            // Any stops at the first matching event, so the rest of the list is not scanned.
            return antivirusScannerResult.EngineEvents.OfType<EngineEvents.ObjectFoundToBeCorruptedEvent>().Any();
        }

        public static bool PasswordProtectedFound(this AntivirusScannerResult antivirusScannerResult)
        {
            Enterprise.Common.AdvancedGuard.CheckValuesNotNull(new { AntivirusScannerResult = antivirusScannerResult });

            return antivirusScannerResult.EngineEvents.OfType<EngineEvents.ObjectFoundToBePasswordProtectedEvent>().Any();
        }
    }
}
