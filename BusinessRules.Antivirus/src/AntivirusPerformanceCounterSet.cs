/*
 * Provides a single shared set of performance counters for antivirus scan results, built on a
 * product-feature base class that is keyed by the engine's AntivirusScanResult. Instance always
 * returns the one object created during type initialization. The class defines description
 * getters: functions that take a resource provider and return a localized text. This means a text
 * is looked up when a provider is passed in, not when the getter is created.
 * MakeVerdictCounterDescriptor pairs a fixed counter name for a verdict with a localized
 * description built from a template.
 */
namespace BusinessRules.Antivirus
{
    public class AntivirusPerformanceCounterSet : Common.PerformanceCounters.ProductFeaturePerformanceCounterSet<Enterprise.Scanning.Antivirus.AntivirusScanResult> 
    {
        /// <summary>
        /// Returns the same object on every call; no new set is created here.
        /// </summary>
        public static AntivirusPerformanceCounterSet Instance
        {
            get
            {
                return InstanceField;
            }
        }

        /// <summary>
        /// Protected and static, so derived classes can build descriptors for their own verdicts.
        /// For example, verdictName "Infected" gives the counter name "Number of verdicts
        /// [Infected]". The description is produced later by passing a provider to the lambda.
        /// </summary>
        protected static Common.PerformanceCounters.PerformanceCounterDescriptor MakeVerdictCounterDescriptor(
            string verdictName,
            System.Func<Enterprise.Common.Localizing.IResourceProvider, string> verdictNameGetter)
        {
            // The counter name is a fixed, unlocalized string. The description lambda uses the
            // localized template as the format string and fills it with the result of
            // verdictNameGetter, called with the same provider, as its only argument.
            return new Common.PerformanceCounters.PerformanceCounterDescriptor(
                "Number of verdicts [" + verdictName + "]",
                (resourceProvider) =>
                string.Format(Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_AntivirusVerdictDescriptionTemplate(resourceProvider),
                verdictNameGetter(resourceProvider)));
        }

        /// <summary>
        /// Each getter below wraps one resource-helper call in a lambda. It returns a function
        /// instead of a string, so the lookup waits until a resource provider is supplied. Calling
        /// the getter twice gives two delegates that return the same text for the same provider.
        /// </summary>
        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> TotalDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_TotalScannedByAntivirusDescription(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> ScansPerSecondDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_ScansPerSecondByAntivirusDescription(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> AccessDeniedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_AccessDeniedScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> CanceledDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_CanceledScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> CleanDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_CleanScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> CorruptedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_CorruptedScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> DisinfectedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_DisinfectedScansByAntivirus(resourceProvider);
        }

        /// <summary>
        /// Like its neighbours, this getter only chooses which resource string to read; it adds no
        /// formatting and no fallback.
        /// </summary>
        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> FailedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_FailureScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> InfectedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_InfectedScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> NotScannedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_NonscannedScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> PasswordProtectedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_PasswordProtectedScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> SkippedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_SkippedScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> SuspiciousDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_SuspiciousScansByAntivirus(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> TimedOutDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_TimedOutScansByAntivirusDescription(resourceProvider);
        }

        /// <summary>
        /// The license and bases getters read resource texts about engine state rather than
        /// per-scan verdicts, but they follow the same deferred pattern.
        /// </summary>
        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> LicenseViolationDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_LicenseViolationDescription(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> BasesCorruptedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_BasesCorruptedDescription(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> MailBasesCorruptedDescriptionGetter()
        {
            return resourceProvider => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_MailBasesCorruptedDescription(resourceProvider);
        }

        /// <summary>
        /// The parentheses around the lambda parameter here and in the next getter change nothing;
        /// these behave like the getters above.
        /// </summary>
        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> ScanningTimeDescriptionGetter()
        {
            return (resourceProvider) => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_AverageScanningTimeByAntivirusDescription(resourceProvider);
        }

        private static System.Func<Enterprise.Common.Localizing.IResourceProvider, string> ScanningThreadsDescriptionGetter()
        {
            return (resourceProvider) => Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper.GetString_PerformanceCounters_ActiveScanningThreadsByAntivirusDescription(resourceProvider);
        }

        /// <summary>
        /// Initialized during type initialization, which the runtime performs once before first
        /// use, so Instance never returns null and every caller shares this one object.
        /// </summary>
        private static readonly AntivirusPerformanceCounterSet InstanceField = new AntivirusPerformanceCounterSet();
    }
}
