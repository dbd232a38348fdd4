/*
 * Uses all recipient e-mail addresses of a transport message as the list of addresses that receive
 * antivirus notifications about that message.
 */
using System.Collections.Generic;
using Enterprise.Common;
using InterceptorContext;

namespace BusinessRules.Antivirus.Notification
{
    public sealed class
        AntivirusTransportMessageRecipientNotificationAddressListProvider :
            IRecipientNotificationAddressListProvider<AntivirusTransportMessage>
    {
        public IEnumerable<string> GetNotificationRecepients(AntivirusTransportMessage message)
        {
            AdvancedGuard.CheckValuesNotNull(message);
            return message.GetAllRecipientEmailAddresses();
        }
    }
}
