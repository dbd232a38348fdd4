/*
 * Supplies a VSAPI message's own recipient addresses as the notification recipients, after
 * rejecting a null message.
 */
using System.Collections.Generic;
using Enterprise.Common;
using Mailbox.Scanner;

namespace BusinessRules.Antivirus.Notification
{
    public sealed class VsapiMessageRecipientNotificationAddressListProvider : IRecipientNotificationAddressListProvider<VsapiMessage>
    {
        public IEnumerable<string> GetNotificationRecepients(VsapiMessage message)
        {
            AdvancedGuard.CheckValuesNotNull(message);
            return message.GetRecipientAddresses();
        }
    }
}
