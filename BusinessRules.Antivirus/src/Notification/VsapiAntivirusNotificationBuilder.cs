/*
 * Specialises the notification builder for VSAPI messages. Its only change is an extra
 * MAILBOX_NAME body placeholder; subject, recipients and every other placeholder come from the
 * base.
 */
using System;
using System.Collections.Generic;
using Mailbox.Scanner;
using BusinessRules.Antivirus.AntivirusScannerService;
using Enterprise.Common.Mailing;
using Enterprise.Notifications.Transformation;

namespace BusinessRules.Antivirus.Notification
{
    public class VsapiAntivirusNotificationBuilder : AntivirusNotificationBuilder<VsapiMessage>
    {
        private const string MailBoxName = "MAILBOX_NAME";

        public VsapiAntivirusNotificationBuilder(ITemplateTransformator templateTransformator,
                                                    IAntivirusMessageEntityValueProviderFactory<VsapiMessage> entityValueProviderFactory,
                                                    NotificationTemplateStrings notificationTemplateStrings)
            : base(templateTransformator, entityValueProviderFactory, notificationTemplateStrings)
        {
        }

        /// <summary>
        /// Extends the base's fresh dictionary. Add would throw on a duplicate key, which cannot
        /// happen here because the base defines no MAILBOX_NAME entry. The mailbox name is read
        /// from context.Message when the placeholder is evaluated.
        /// </summary>
        protected override IDictionary<string, System.Func<string>> CreateMessageBodyTransformationValueProvider(IAntivirusMessageScanContext<VsapiMessage, AntivirusScannerResult> context)
        {
            var valueProvider = base.CreateMessageBodyTransformationValueProvider(context);
            valueProvider.Add(MailBoxName, () => context.Message.MailboxName);
            return valueProvider;

        }

    }
}
