/*
 * Wraps each string id of the resource file in its own static method, so callers name a string by
 * method and a mistyped id fails at compile time rather than at lookup. Every method forwards to
 * Get, which checks the provider for null before asking it for the fixed id. What happens for an
 * id the provider lacks is up to the provider; ResourceProvider throws KeyNotFoundException.
 */
namespace Enterprise.Common.Localizing
{
    /// <summary>
    /// Typed access to the strings of the resource file (Strings.xml), one method a string.
    /// </summary>
    public static class ResourcesStringsResourceProviderHelper
    {
        /// <summary>
        /// Each id literal equals the method name after GetString_. Renaming an id in the resource
        /// file means changing the literal here, and the method name too if the pattern is kept.
        /// </summary>
        public static string GetString_Antivirus_BasesCorruptedMessage(IResourceProvider resourceProvider) => Get(resourceProvider, "Antivirus_BasesCorruptedMessage");
        public static string GetString_Licensing_BlacklistedLogMessage(IResourceProvider resourceProvider) => Get(resourceProvider, "Licensing_BlacklistedLogMessage");
        public static string GetString_Licensing_BasesCorruptedLogMessage(IResourceProvider resourceProvider) => Get(resourceProvider, "Licensing_BasesCorruptedLogMessage");
        public static string GetString_Licensing_ErrorLicenseLogMessage(IResourceProvider resourceProvider) => Get(resourceProvider, "Licensing_ErrorLicenseLogMessage");
        /// <summary>
        /// Ids for performance counter texts, all under the PerformanceCounters_ prefix. The order
        /// of the methods has no effect on lookup.
        /// </summary>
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
        public static string GetString_PerformanceCounters_MailBasesCorruptedDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_MailBasesCorruptedDescription");
        public static string GetString_PerformanceCounters_AverageScanningTimeByAntivirusDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_AverageScanningTimeByAntivirusDescription");
        public static string GetString_PerformanceCounters_ActiveScanningThreadsByAntivirusDescription(IResourceProvider resourceProvider) => Get(resourceProvider, "PerformanceCounters_ActiveScanningThreadsByAntivirusDescription");
        /// <summary>
        /// Ids ending in Format are returned unformatted. The caller supplies the arguments, so the
        /// placeholders in the resource text must match what callers pass.
        /// </summary>
        public static string GetString_Transport_StatusHeaderName(IResourceProvider resourceProvider) => Get(resourceProvider, "Transport_StatusHeaderName");
        public static string GetString_Transport_VerdictHeaderName(IResourceProvider resourceProvider) => Get(resourceProvider, "Transport_VerdictHeaderName");
        public static string GetString_Transport_ObjectDeletedSubjectPrefix(IResourceProvider resourceProvider) => Get(resourceProvider, "Transport_ObjectDeletedSubjectPrefix");
        public static string GetString_Transport_ExceptionMessageFormat(IResourceProvider resourceProvider) => Get(resourceProvider, "Transport_ExceptionMessageFormat");
        public static string GetString_Transport_BackupMessageFormat(IResourceProvider resourceProvider) => Get(resourceProvider, "Transport_BackupMessageFormat");
        public static string GetString_Transport_MessageProcessedText(IResourceProvider resourceProvider) => Get(resourceProvider, "Transport_MessageProcessedText");
        /// <summary>
        /// Both engine ids are format strings, returned as stored.
        /// </summary>
        public static string GetString_AntivirusEngine_ErrorMessageFormat(IResourceProvider resourceProvider) => Get(resourceProvider, "AntivirusEngine_ErrorMessageFormat");
        public static string GetString_AntivirusEngine_EventRaisedMessageFormat(IResourceProvider resourceProvider) => Get(resourceProvider, "AntivirusEngine_EventRaisedMessageFormat");
        /// <summary>
        /// Notification ids for subjects, bodies, item kinds, actions and object lists. Each call
        /// looks the text up afresh; nothing is cached here.
        /// </summary>
        public static string GetString_Notification_AdministratorSubject(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_AdministratorSubject");
        public static string GetString_Notification_AdministratorBody(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_AdministratorBody");
        public static string GetString_Notification_SenderSubject(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_SenderSubject");
        public static string GetString_Notification_SenderBody(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_SenderBody");
        public static string GetString_Notification_RecipientSubject(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_RecipientSubject");
        public static string GetString_Notification_RecipientBody(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_RecipientBody");
        public static string GetString_Notification_InfectedItem(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_InfectedItem");
        public static string GetString_Notification_SuspectedItem(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_SuspectedItem");
        public static string GetString_Notification_CorruptedItem(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_CorruptedItem");
        public static string GetString_Notification_ProtectedItem(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_ProtectedItem");
        public static string GetString_Notification_DeletedItem(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_DeletedItem");
        public static string GetString_Notification_CleanedItem(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_CleanedItem");
        public static string GetString_Notification_ListBullet(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_ListBullet");
        public static string GetString_Notification_QuarantinePositive(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_QuarantinePositive");
        public static string GetString_Notification_QuarantineNegative(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_QuarantineNegative");
        public static string GetString_Notification_Block(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_Block");
        public static string GetString_Notification_Delete(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_Delete");
        public static string GetString_Notification_Pass(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_Pass");
        public static string GetString_Notification_DeletedObjectList(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_DeletedObjectList");
        public static string GetString_Notification_CleanedObjectList(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_CleanedObjectList");
        /// <summary>
        /// Mailbox ids, several matching Transport ones in name; the ids are distinct, so their
        /// texts can differ.
        /// </summary>
        public static string GetString_Mailbox_ExceptionMessageFormat(IResourceProvider resourceProvider) => Get(resourceProvider, "Mailbox_ExceptionMessageFormat");
        public static string GetString_Mailbox_MessageProcessedText(IResourceProvider resourceProvider) => Get(resourceProvider, "Mailbox_MessageProcessedText");
        public static string GetString_Mailbox_BackupMessageFormat(IResourceProvider resourceProvider) => Get(resourceProvider, "Mailbox_BackupMessageFormat");
        public static string GetString_Mailbox_BodyDeletedContent(IResourceProvider resourceProvider) => Get(resourceProvider, "Mailbox_BodyDeletedContent");
        public static string GetString_Mailbox_AttachmentDeletedContent(IResourceProvider resourceProvider) => Get(resourceProvider, "Mailbox_AttachmentDeletedContent");
        public static string GetString_Mailbox_AttachmentDeletedName(IResourceProvider resourceProvider) => Get(resourceProvider, "Mailbox_AttachmentDeletedName");
        /// <summary>
        /// These two Notification ids sit after the Mailbox group; the position does not matter,
        /// since each method stands alone.
        /// </summary>
        public static string GetString_Notification_MailboxAdministratorBody(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_MailboxAdministratorBody");
        public static string GetString_Notification_MailboxRecipientBody(IResourceProvider resourceProvider) => Get(resourceProvider, "Notification_MailboxRecipientBody");

        /// <summary>
        /// Shared by every accessor so the null check is written once. A null provider throws from
        /// Guard before any lookup.
        /// </summary>
        private static string Get(IResourceProvider resourceProvider, string id)
        {
            Guard.CheckNotNull(resourceProvider, "resourceProvider");
            return resourceProvider.GetString(id);
        }
    }
}
