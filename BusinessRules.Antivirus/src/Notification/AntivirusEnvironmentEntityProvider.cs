using Enterprise.Notifications;
using Enterprise.Notifications.Providers;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Common.Localizing;


namespace BusinessRules.Antivirus.Notification
{
    /// <summary>
    /// Provides a set of antivirus databases properties
    /// </summary>
    public sealed class AntivirusEnvironmentEntityProvider : CommonInformationEntityProviderBase
    {
        /// <summary>
        /// These keys are template placeholder names and must match the names the notification
        /// templates use.
        /// </summary>
        private const string DatabasesIssueDate = "AVBASES_ISSUE_DATE";
        private const string DatabasesRecordCount = "AVBASES_RECORD_COUNT";

        /// <summary>
        /// Initializes a new instance of the <see cref="AntivirusEnvironmentEntityProvider"/> class
        /// </summary>
        /// <param name="baseProvider">The <see cref="IEntityValueProvider">provider</see> asked for the other entities</param>
        /// <param name="subset">A <see cref="IAntivirusUpdateStatusSubset">configuration snapshot</see> to retrieve environment properties from</param>
        /// <param name="resourceProvider">An <see cref="IResourceProvider">object</see> that provides access to resources</param>
        public AntivirusEnvironmentEntityProvider(
            IEntityValueProvider baseProvider, IAntivirusUpdateStatusSubset subset, IResourceProvider resourceProvider)
            : base(baseProvider, resourceProvider)
        {
            // The lambdas read the subset each time a template is applied, not when the provider
            // is built, so the values reflect the current update status.
            RegisterGetProperty(DatabasesIssueDate, () => subset.IssueDate.ToString());
            RegisterGetProperty(DatabasesRecordCount, () => subset.NumberOfRecords.ToString());
        }
    }
}
