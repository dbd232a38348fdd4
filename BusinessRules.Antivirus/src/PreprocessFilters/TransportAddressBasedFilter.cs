using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BusinessRules.Scanning;
using BusinessRules.Scanning.Logging;
using BusinessRules.Scanning.Transport;
using Enterprise.Common.Logging;
using Enterprise.Common.Text;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    /// <summary>
    /// Filter that checks recipient email address on the belonging to a white list
    /// </summary>
    public class TransportAddressBasedFilter : RecipientAddressBasedFilter<AntivirusTransportMessage>
    {
        /// <summary>
        /// Accessor to attribute that defines a policy of determines status header
        /// </summary>
        public InterceptorStatusHeaderFactory InterceptorStatusHeaderFactory { get; set; }

        /// <summary>
        /// Antivirus general settings
        /// </summary>
        public TransportAntivirusSettings AntivirusSettings { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportAddressBasedFilter"/> class
        /// </summary>
        public TransportAddressBasedFilter(
            IComponentLogger logger, 
            IComponentLogger<MessageFilterEvents> reactiveTestsLogger) : base(logger, reactiveTestsLogger)
        {
        }

        /// <summary>
        /// Provides a collection of regex that represent email address whitelist
        /// </summary>
        /// <returns>Disabled by default</returns>
        protected override IEnumerable<Regex> GetRecipientAddressWhiteList()
        {
            // When exclusions are switched off, an empty set is returned so that no recipient
            // matches. The query is deferred, so the list is read when it is enumerated, not here.
            return AntivirusSettings.ExcludedEmailAddressesSettings.Enabled == false 
                ? new Regex[0]
                : from addressMask in AntivirusSettings.ExcludedEmailAddressesSettings.List
                  select WildcardPatternFactory.Create(addressMask.Email, WildcardPatternMatching.IgnoreCase);
        }

        /// <summary>
        /// Update message properties before it passed to the next filter
        /// </summary>
        /// <param name="message">Message to update</param>
        protected override void UpdateProperties(AntivirusTransportMessage message)
        {
            // Without the X-header option the message is left untouched, even though it was
            // skipped.
            if (AntivirusSettings.AddXHeaders == false) return;
            // This replaces any headers already present with a single status header that marks a
            // skip by whitelisted recipient.
            message.Headers = new[]
            {
                InterceptorStatusHeaderFactory.Create(
                    InterceptorContext.InterceptorStatus.CheckByWhiteListExcludedAddress)
            };
        }
    }
}
