namespace Enterprise.Common.Localizing
{
    /// <summary>
    /// Typed access to the strings of the resource file (Strings.xml), one method a string.
    /// </summary>
    public static class ResourcesStringsResourceProviderHelper
    {
        public static string GetString_Antivirus_BasesCorruptedMessage(IResourceProvider resourceProvider) => Get(resourceProvider, "Antivirus_BasesCorruptedMessage");
        public static string GetString_Licensing_BlacklistedLogMessage(IResourceProvider resourceProvider) => Get(resourceProvider, "Licensing_BlacklistedLogMessage");
        public static string GetString_Licensing_BasesCorruptedLogMessage(IResourceProvider resourceProvider) => Get(resourceProvider, "Licensing_BasesCorruptedLogMessage");
        public static string GetString_Licensing_ErrorLicenseLogMessage(IResourceProvider resourceProvider) => Get(resourceProvider, "Licensing_ErrorLicenseLogMessage");
        public static string GetString_PerformanceCounters_AntivirusVerdictDescriptionTemplate(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_AntivirusVerdictDescriptionTemplate");
        public static string GetString_PerformanceCounters_AccessDeniedScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_AccessDeniedScansByAntivirus");
        public static string GetString_PerformanceCounters_CanceledScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_CanceledScansByAntivirus");
        public static string GetString_PerformanceCounters_CleanScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_CleanScansByAntivirus");
        public static string GetString_PerformanceCounters_CorruptedScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_CorruptedScansByAntivirus");
        public static string GetString_PerformanceCounters_DisinfectedScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_DisinfectedScansByAntivirus");
        public static string GetString_PerformanceCounters_FailureScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_FailureScansByAntivirus");
        public static string GetString_PerformanceCounters_InfectedScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_InfectedScansByAntivirus");
        public static string GetString_PerformanceCounters_NonscannedScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_NonscannedScansByAntivirus");
        public static string GetString_PerformanceCounters_PasswordProtectedScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_PasswordProtectedScansByAntivirus");
        public static string GetString_PerformanceCounters_SkippedScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_SkippedScansByAntivirus");
        public static string GetString_PerformanceCounters_SuspiciousScansByAntivirus(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_SuspiciousScansByAntivirus");
        public static string GetString_PerformanceCounters_TotalScannedByAntivirusDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_TotalScannedByAntivirusDescription");
        public static string GetString_PerformanceCounters_ScansPerSecondByAntivirusDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_ScansPerSecondByAntivirusDescription");
        public static string GetString_PerformanceCounters_TimedOutScansByAntivirusDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_TimedOutScansByAntivirusDescription");
        public static string GetString_PerformanceCounters_LicenseViolationDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_LicenseViolationDescription");
        public static string GetString_PerformanceCounters_BasesCorruptedDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_BasesCorruptedDescription");
        public static string GetString_PerformanceCounters_AverageScanningTimeByAntivirusDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_AverageScanningTimeByAntivirusDescription");
        public static string GetString_PerformanceCounters_ActiveScanningThreadsByAntivirusDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_ActiveScanningThreadsByAntivirusDescription");

        private static string Get(IResourceProvider resourceProvider, string id)
        {
            Guard.CheckNotNull(resourceProvider, "resourceProvider");
            return resourceProvider.GetString(id);
        }
    }
}
