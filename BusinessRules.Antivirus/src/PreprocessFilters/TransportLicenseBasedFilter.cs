using BusinessRules.Scanning.Transport;
using Common;
using Enterprise.Common.Localizing;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    /// <summary>
    /// Filter that checks a license status for transport messages
    /// </summary>
    public abstract class TransportLicenseBasedFilter : LicenseBasedFilter<AntivirusTransportMessage>
    {
        /// <summary>
        /// Accessor to attribute that defines a policy of determines status header
        /// </summary>
        public InterceptorStatusHeaderFactory InterceptorStatusHeaderFactory { get; set; }

        /// <summary>
        /// Antivirus transport settings
        /// </summary>
        public TransportAntivirusSettings AntivirusSettings { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportLicenseBasedFilter"/> class
        /// </summary>
        /// <param name="exchangeServerEnvironment">An <see cref="IExchangeServerEnvironment">environment</see> of the server on which Exchange is running</param>
        /// <param name="resourceProvider">An <see cref="IResourceProvider">object</see> that provides access to resources</param>
        protected TransportLicenseBasedFilter(
            IExchangeServerEnvironment exchangeServerEnvironment, IResourceProvider resourceProvider)
            : base(AntivirusStatisticsElementSource.Transport, exchangeServerEnvironment, resourceProvider)
        {
        }

        /// <summary>
        /// Update message properties before it passed to the next filter
        /// </summary>
        /// <param name="message">Message to update</param>
        protected override void UpdateProperties(AntivirusTransportMessage message)
        {
            // Headers are added only when this is switched on; otherwise a message skipped for its
            // licence carries no trace of it.
            if (AntivirusSettings.AddXHeaders == false) return;
            // This replaces the headers with one status header that marks a skip caused by the
            // licence check.
            message.Headers = new[]
            {
                InterceptorStatusHeaderFactory.Create(
                    InterceptorContext.InterceptorStatus.CheckByLicense)
            };
        }
    }
}
