/*
 * After an antivirus scan, decides who gets notification emails, builds each email with one of
 * three injected builders, and sends it asynchronously. It then writes the administrator
 * notification text to the event log and the product log. HandleProcessedMessage drives the flow.
 * For each audience and each log it asks IsToSendMessage, which combines what the scan found, the
 * filter action and a flag chosen from the matching notification subset. NotificationList must be
 * set before HandleProcessedMessage runs. EmailSendingSettings is read only when the administrator
 * email is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Antivirus.Notification;
using Configuration.SecurityForExchange.Notifications;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Mailing;
using Enterprise.Configuration.Subsets.EmailSendingSettings;
using Enterprise.Configuration.Subsets.Notifications;
using Enterprise.Notifications.Notifiers;
using InterceptorContext;

namespace BusinessRules.Antivirus.OnProcessedActions
{
    public class AntivirusMessageProcessedNotifier<TMessage> where TMessage : IMessage
    {
        private readonly IEmailSender _emailSender;
        private readonly ILogWriter _logWriter;

        /// <summary>
        /// The administrator builder also produces the emails sent to additional addresses and the
        /// text written to both logs.
        /// </summary>
        private readonly IAntivirusNotificationBuilder<TMessage> _administratorMessageBuilder;
        private readonly IAntivirusNotificationBuilder<TMessage> _senderMessageBuilder;
        private readonly IAntivirusNotificationBuilder<TMessage> _recipientMessageBuilder;

        private readonly IComponentLogger _componentLogger;
        private readonly ILogWriter _productLogWriter;

        /// <summary>
        /// Gives the recipient addresses of the scanned message; it is queried only when a
        /// recipient notification will actually be sent.
        /// </summary>
        private readonly IRecipientNotificationAddressListProvider<TMessage> _recipientNotificationAddressListProvider;

        public AntivirusMessageProcessedNotifier(
            IEmailSender emailSender,
            ILogWriter logWriter,
            IAntivirusNotificationBuilder<TMessage> administratorMessageBuilder,
            IAntivirusNotificationBuilder<TMessage> senderMessageBuilder,
            IAntivirusNotificationBuilder<TMessage> recipientMessageBuilder,
            IRecipientNotificationAddressListProvider<TMessage> recipientNotificationAddressListProvider,
            IComponentLogger componentLogger,
            ILogWriter productLogWriter)
        {
            // Each of the eight dependencies must be non-null.
            AdvancedGuard.CheckValuesNotNull(
                emailSender, 
                logWriter, 
                administratorMessageBuilder, 
                senderMessageBuilder, 
                recipientMessageBuilder, 
                componentLogger, 
                productLogWriter,
                recipientNotificationAddressListProvider);

            _emailSender = emailSender;
            _logWriter = logWriter;

            _administratorMessageBuilder = administratorMessageBuilder;
            _senderMessageBuilder = senderMessageBuilder;
            _recipientMessageBuilder = recipientMessageBuilder;

            _componentLogger = componentLogger;
            _productLogWriter = productLogWriter;

            _recipientNotificationAddressListProvider = recipientNotificationAddressListProvider;
        }

        /// <summary>
        /// Only AdministratorEmailAddress is read from this, and only inside the administrator
        /// address lambda.
        /// </summary>
        public IEmailSendingSettingsSubset EmailSendingSettings { get; set; }

        public INotificationListSubset NotificationList { get; set; }

        public void HandleProcessedMessage(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> scanContext)
        {
            AdvancedGuard.CheckValuesNotNull(scanContext);

            // Throws before any email is built when the property is unset.
            var settings = Guard.GetNotNull(NotificationList, () => new InvalidOperationException("NotificationList property must be set"));

            // Addresses are passed as a function, so the address lookup runs only after
            // IsToSendMessage has said yes.
            Action<Func<IEmailProtectionNotificationSubset, bool>, IAntivirusNotificationBuilder<TMessage>, Func<IEnumerable<string>>> trySend = (selectKey, template, addresses) =>
            {
                if (IsToSendMessage(scanContext, settings, selectKey))
                {
                    SendMessage(template, scanContext, addresses());
                }
            };

            // Checks one subset's SendEmailToAdditionalAddresses flag together with its own object
            // test. It does not look at FilterAction, so protected or corrupted objects trigger
            // these emails whatever the filter action is.
            Action<Func<bool>, Func<IEmailProtectionNotificationSubset>> trySendAdditional =
                (predicate, settingsSelector) =>
                {
                    if (settingsSelector().SendEmailToAdditionalAddresses && predicate())
                    {
                        // settingsSelector is evaluated again here to read the configured
                        // AdditionalAddresses string, which SplitRecipients turns into separate
                        // addresses.
                        SendMessage(_administratorMessageBuilder, scanContext,
                                    EmailHelper.SplitRecipients(settingsSelector().AdditionalAddresses));
                    }
                };

            // The three audiences are decided independently, so one scan can email the
            // administrator, the sender and the recipients.
            trySend(subset => subset.SendEmailToAdministrator, _administratorMessageBuilder, () => new[] { EmailSendingSettings.AdministratorEmailAddress });

            trySend(subset => subset.SendEmailToSender, _senderMessageBuilder, () => new[] { scanContext.Message.SentRepresentingEmailAddress });

            trySend(subset => subset.SendEmailToRecipients, _recipientMessageBuilder, () => _recipientNotificationAddressListProvider.GetNotificationRecepients(scanContext.Message));

            // Each subset is handled separately. A message with both infected and corrupted
            // objects can send two emails to additional addresses.
            trySendAdditional(() => scanContext.GetInfectedObjects().Any() || scanContext.GetSuspectedObjects().Any(), () => settings.InfectedObjectNotificationSubset);
            trySendAdditional(() => scanContext.GetCorruptedObjects().Any(), () => settings.CorruptedObjectNotificationSubset);
            trySendAdditional(() => scanContext.GetProtectedObjects().Any(), () => settings.ProtectedObjectNotificationSubset);

            // The logs are written after every email has been attempted; send failures are caught
            // inside SendMessage and do not stop this.
            WriteToEventlog(scanContext, settings);
            WriteToProductLog(scanContext, settings);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is three separate clauses. Example: the
        /// flag is off in the infected subset but on in the protected subset, FilterAction is
        /// DisableScanning, and one protected object exists; the result is true.
        /// </summary>
        private static bool IsToSendMessage(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> context, INotificationListSubset settings, Func<IEmailProtectionNotificationSubset, bool> selectKey)
        {
            return
                selectKey(settings.InfectedObjectNotificationSubset) &&
                (context.GetInfectedObjects().Any() || context.GetSuspectedObjects().Any())
                ||
                selectKey(settings.ProtectedObjectNotificationSubset) &&
                context.FilterAction == FilterAction.DisableScanning &&
                context.GetProtectedObjects().Any()
                ||
                selectKey(settings.CorruptedObjectNotificationSubset) &&
                context.FilterAction == FilterAction.DisableScanning &&
                context.GetCorruptedObjects().Any();
        }

        private void SendMessage(IAntivirusNotificationBuilder<TMessage> notificationBuilder, IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> context, IEnumerable<string> addresses)
        {
            // Null and empty addresses are dropped, for example a missing sender address. Where is
            // lazy, so the filter runs again each time the sequence is enumerated.
            addresses = addresses.Where(address => !string.IsNullOrEmpty(address));

            // With nothing left, no message is built and nothing is sent.
            if (!addresses.Any())
            {
                return;
            }

            // Building and starting the send share one try, so an exception is written to the
            // component logger instead of escaping and stopping the other notifications and the
            // logs.
            try
            {
                // The completion callback calls EndSendMessage to finish the asynchronous send; no
                // state object is passed.
                _emailSender.BeginSendMessage(notificationBuilder.CreateMessage(context, addresses),
                    (result) => _emailSender.EndSendMessage(result), null);
            }
            catch (Exception ex)
            {
                _componentLogger.Write(EventSeverity.Error, ex.ToString());
            }
        }

        private void WriteToEventlog(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> scanContext, INotificationListSubset settings)
        {
            if (!IsToSendMessage(scanContext, settings, subset => subset.ReportToEventLog)) return;

            // No addresses are needed, because only the subject and body of the built message are
            // used.
            var mail = _administratorMessageBuilder.CreateMessage(scanContext, new string[0]);

            _logWriter.Write(BuildLogMessage(mail));
        }

        private void WriteToProductLog(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> scanContext, INotificationListSubset settings)
        {
            // A selector that always returns true writes the product log whenever any of the three
            // found-object conditions holds, regardless of notification flags.
            if (!IsToSendMessage(scanContext, settings, _ => true)) return;

            var mail = _administratorMessageBuilder.CreateMessage(scanContext, new string[0]);

            _productLogWriter.Write(BuildLogMessage(mail));
        }

        private static string BuildLogMessage(IEmailMessage source)
        {
            AdvancedGuard.CheckValuesNotNull(source);

            // Gives subject, newline, body, newline. For example, "S" and "B" become "S", newline,
            // "B", newline.
            return String.Format("{0}{2}{1}{2}", source.Subject, source.Body, Environment.NewLine);
        }
    }
}
