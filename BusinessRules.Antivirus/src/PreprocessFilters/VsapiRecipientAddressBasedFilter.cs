using System;
using System.Linq;
using Configuration.SecurityForExchange.ScanExcludedItem;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Text;
using InterceptorContext;
using Mailbox.Scanner;
using BusinessRules.Scanning;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    public class VsapiRecipientAddressBasedFilter : PreprocessFilter<VsapiMessage>
    {
        private readonly IComponentLogger _logger;
        private readonly IComponentLogger<BusinessRules.Scanning.MessageFilterEvents> _reactiveTestsLogger;

        public VsapiRecipientAddressBasedFilter(IComponentLogger logger, IComponentLogger<BusinessRules.Scanning.MessageFilterEvents> reactiveTestsLogger)
        {
            AdvancedGuard.CheckValuesNotNull(new { logger, reactiveTestsLogger });

            _logger = logger;
            _reactiveTestsLogger = reactiveTestsLogger;
        }

        public AntivirusSettings AntivirusSettings { get; set; }

        /// <summary>
        /// Returns true when any recipient is whitelisted; the skip is written both to the reactive
        /// test log and to the information log.
        /// </summary>
        protected sealed override bool MustMessageBeSkipped(VsapiMessage message)
        {
            AdvancedGuard.CheckValuesNotNull(new { message });

            bool skipThisMessage = FindAnyReceiverWhitelisted(message);

            if (skipThisMessage)
            {
                _reactiveTestsLogger.Write(Scanning.MessageFilterEvents.WhiteListSkipped);
                _logger.WriteInformation(
                $"The message with {(String.IsNullOrEmpty(message.Subject) ? "no subject" : "subject '" + message.Subject + "'")} was skipped " +
                $"because its recipient is in the whitelist."
            );
            }

            return skipThisMessage;
        }

        /// <summary>
        /// Nothing is whitelisted while the exclusion list is disabled. Otherwise three checks run
        /// in order: exact property matches, wildcard matches on raw addresses, then wildcard
        /// matches on extracted SMTP addresses.
        /// </summary>
        private bool FindAnyReceiverWhitelisted(IVsapiMessage message)
        {
            if (!AntivirusSettings.ExcludedEmailAddressesSettings.Enabled)
            {
                return false;
            }

            // If message object matched one of EmailAddress filters
            if (AntivirusSettings.ExcludedEmailAddressesSettings.List.Any(expandedScanExcludedItem =>
                    IsMessagePropertyMatchedFilter(message.AllRecipientEmailAddresses, expandedScanExcludedItem.LegacyExchangeDn) ||
                    IsMessagePropertyMatchedFilter(message.ReceivedByEmailAddress, expandedScanExcludedItem.LegacyExchangeDn) ||
                    IsMessagePropertyMatchedFilter(message.FolderName, expandedScanExcludedItem.MailboxFolderName)))
            {
                return true;
            }

            // Each entry's e-mail address is used as a wildcard mask, so one entry can match exactly
            // by its DN or folder name and also by pattern.
            var addressMasks =
                AntivirusSettings.ExcludedEmailAddressesSettings.List.Select(
                    addressMask => WildcardPatternFactory.Create(addressMask.Email)).ToArray();

            // "Email address" part at "Select Antivirus exclusions" window at Security Administrator
            var addresses = message.GetRecipientAddresses().ToArray();

            if (EmailListUtilities.FindAnyMatchingAddress(addresses, addressMasks))
            {
                return true;
            }

            // With EAI - "Email address" part contains a legacy Exchange DN record with an encoded SMTP address,
            // So we should try to extract SMTP addresses from the message and recheck anyway

            var extractedEmails = addresses.Select(EmailAddressesExtractor.Extract);

            // The extracted addresses are a lazy sequence, evaluated only when this second check
            // runs.
            return EmailListUtilities.FindAnyMatchingAddress(extractedEmails, addressMasks);
        }

        /// <summary>
        /// An empty or null value on either side never matches, so blank filter fields cannot
        /// exclude every message; comparison ignores case.
        /// </summary>
        private static bool IsMessagePropertyMatchedFilter(string messageProperty, string filter)
        {
            if (string.IsNullOrEmpty(messageProperty) || string.IsNullOrEmpty(filter))
            {
                return false;
            }

            return string.Equals(messageProperty, filter, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
