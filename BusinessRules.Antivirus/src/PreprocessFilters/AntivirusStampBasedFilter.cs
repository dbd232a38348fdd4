/*
 * Decides whether a message can skip antivirus scanning because an earlier scan already stamped
 * it. The filter skips only when repeated-scan skipping is enabled and the message's stamp is at
 * least the version derived from the current bases' issue date.
 */
using InterceptorContext;
using Enterprise.Scanning.Antivirus.Processor;
using Enterprise.Configuration.Subsets.Antivirus;
using BusinessRules.Scanning;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    public class AntivirusStampBasedFilter : PreprocessFilter<AntivirusTransportMessage>
    {
        protected override bool MustMessageBeSkipped(AntivirusTransportMessage message)
        {
            AntivirusPerformanceSettings performanceSettings = AntivirusSettings.PerformanceSettings;

            if (!performanceSettings.SkipRepeatedScanning)
            {
                return false;
            }

            // Any stamp equal to or above this value counts as already scanned with the current
            // bases.
            uint currentStamp = VersionCalculator.CalculateVersion(AntivirusSettings.UpdateStatus.IssueDate);

            return message.AntivirusStamp >= currentStamp;
        }


        public AntivirusSettings AntivirusSettings { get; set; }
    }
}
