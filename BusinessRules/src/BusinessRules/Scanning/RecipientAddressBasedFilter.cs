/*
 * Pre-processing filter that skips a message when every recipient address matches some whitelist
 * pattern. Each skip is logged to both a reactive-tests event logger and the general logger.
 * Subclasses supply the whitelist, and MustMessageBeSkipped is sealed, so the logging always
 * accompanies the decision.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Enterprise.Common;
using Enterprise.Common.Logging;
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public abstract class RecipientAddressBasedFilter<TMessage> : PreprocessFilter<TMessage>
        where TMessage : IMessage, new()
    {
        private readonly IComponentLogger _logger;
        private readonly IComponentLogger<MessageFilterEvents> _reactiveTestsLogger;

        protected RecipientAddressBasedFilter(IComponentLogger logger, IComponentLogger<MessageFilterEvents> reactiveTestsLogger)
        {
            AdvancedGuard.CheckValuesNotNull(new { logger, reactiveTestsLogger });

            _logger = logger;
            _reactiveTestsLogger = reactiveTestsLogger;
        }

        protected sealed override bool MustMessageBeSkipped(TMessage message)
        {
            // With the default empty whitelist, a message that has recipients is processed. A
            // message with no recipients is skipped, because DoAllAddressesMatch returns true for
            // an empty address list.
            bool areAllRecipientsWhiteListed = AreAllRecipientsWhiteListed(message);

            if (areAllRecipientsWhiteListed)
            {
                _reactiveTestsLogger.Write(MessageFilterEvents.WhiteListSkipped);
                // A null or empty subject is written as "no subject"; any other subject is quoted.
                _logger.WriteInformation(string.Format(
                    "The message with {0} was skipped because all of its recipients are in the whitelist.",
                    string.IsNullOrEmpty(message.Subject) ? "no subject" : "subject '" + message.Subject + "'"));
            }

            return areAllRecipientsWhiteListed;
        }

        protected virtual bool AreAllRecipientsWhiteListed(TMessage message)
        {
            return EmailListUtilities.DoAllAddressesMatch(message.GetAllRecipientEmailAddresses(),
                                                          GetRecipientAddressWhiteList());
        }

        protected virtual IEnumerable<Regex> GetRecipientAddressWhiteList()
        {
            // Overrides return the patterns; an empty array matches no address.
            return new Regex[0];
        }
    }
}
