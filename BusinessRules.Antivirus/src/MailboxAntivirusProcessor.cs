/*
 * Builds the whole mailbox scanning chain in its constructor, from the host services and the
 * current configuration. A settings object is put together from several loaded subsets. Four
 * preprocess filters are set up, followed by one VSAPI scanning processor. Its MessageScanned
 * event gets handlers for choosing the action, statistics, backup, content replacement and engine
 * logging, and its MessageProcessed event gets the notifier. Settings are loaded once here, and
 * nothing in this class loads them again. The two overrides hand the built arrays to the base
 * class.
 */
using System.Collections.Generic;
using BusinessRules.Antivirus.Notification;
using BusinessRules.Antivirus.OnProcessedActions;
using BusinessRules.Antivirus.OnScanActions;
using BusinessRules.Antivirus.PreprocessFilters;
using BusinessRules.Antivirus.ScanningTaskEventHandlers;
using BusinessRules.Scanning;
using BusinessRules.Scanning.Logging;
using Configuration.SecurityForExchange.Antivirus;
using Configuration.SecurityForExchange.Notifications;
using Enterprise.Common;
using Enterprise.Common.Licensing;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.XmlSerialization;
using Enterprise.Configuration.Subsets.EmailSendingSettings;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Notifications.Transformation;
using Scanning.Antivirus.Engine.Interop;
using Strings = Enterprise.Common.Localizing.ResourcesStringsResourceProviderHelper;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// The start for the mailbox message parts that VSAPI hands over: the filters, then the
    /// scanning processor with the handlers of the scanning events, joined over the host's
    /// services. Settings are read from the configuration manager, texts from the resource file.
    /// </summary>
    public class MailboxAntivirusProcessor : AntivirusVsapiProcessor
    {
        /// <summary>
        /// Names both the component logger given to the base and the scanning logger.
        /// </summary>
        private const string HandlerName = "Mailbox anti-virus";
        private const string NotificationsCategory = "Notifications";
        private const int NotificationEventId = 0;
        /// <summary>
        /// MIME type of the text part that takes the place of a deleted attachment.
        /// </summary>
        private const string NoticeMimeType = "text/plain";

        private readonly IHandler<PreprocessFilterTask<VsapiMessage>>[] _filters;
        private readonly IHandler<ProcessorTask<VsapiMessage>>[] _processors;

        public MailboxAntivirusProcessor(AntivirusProcessorServices services)
            : base(new RunTimeGenerationXmlSerializerProvider(), new ComponentLogger<MessageProcessorEvents>(services.GetNotNull("services").Logger, HandlerName))
        {
            // Checked on its own, because services being non-null says nothing about its members.
            var configuration = services.ConfigurationManager.GetNotNull("ConfigurationManager");
            // Local helper: every component logger below writes to services.Logger, each under its
            // own category.
            ComponentLogger<TEvent> Log<TEvent>(string category) where TEvent : struct => new ComponentLogger<TEvent>(services.Logger, category);

            var resources = new ResourceProvider();
            // General and action subsets are held in locals because values are copied out of them:
            // the timeout into the performance settings, and the error and timeout filter actions.
            var general = configuration.Load<IMailboxAntivirusGeneralSettings>();
            var actions = configuration.Load<IMailboxAntivirusActionSettings>();
            var settings = new MailboxAntivirusSettings
            {
                MailboxGeneralSettings = general,
                MailboxActionSettings = actions,
                ExclusionSettings = configuration.Load<IAntivirusExclusionSettings3>(),
                ExcludedEmailAddressesSettings = configuration.Load<IGroupExpandedAntivirusUserScanExclusions>(),
                UpdateStatus = configuration.Load<IAntivirusUpdateStatusSubset>(),
                PerformanceSettings = new AntivirusPerformanceSettings { TimeoutInSeconds = general.TimeoutInSeconds },
                ErrorFilterAction = actions.ErrorFilterAction,
                TimeoutFilterAction = actions.TimeoutFilterAction
            };
            ExceptionMessageFormat = Strings.GetString_Mailbox_ExceptionMessageFormat(resources);

            var filterLogger = Log<MessageFilterEvents>("Filters");
            // GetFilters yields them in this array order: switch, license, file name, then
            // recipient address.
            _filters = new IHandler<PreprocessFilterTask<VsapiMessage>>[]
            {
                new SwitchBasedFilter<VsapiMessage> { AntivirusSettings = settings },
                new MailboxLicenseFilter(services.ServerEnvironment, resources, services.LicensingProvider, Log<LicensingEventType>("Licensing"), services.StatisticsDataSink),
                new FileNameBasedFilter { AntivirusSettings = settings },
                new VsapiRecipientAddressBasedFilter(filterLogger, filterLogger) { AntivirusSettings = settings }
            };

            // Logs processed parts under the Scanning category and to the CSV logger, with the
            // processed-message text from resources.
            var scanningLogger = new VsapiScanningLogger(Log<ScanningLoggerEvents>("Scanning"), HandlerName, new CurrentTimeProvider(),
                services.ScanningCsvLogger, Strings.GetString_Mailbox_MessageProcessedText(resources));
            // Scans through the host's shared scanner pool and object store, and its exclusion
            // settings are the same loaded subset held in settings.
            var scanner = new VsapiProcessor<MailboxAntivirusSettings>(settings, scanningLogger, resources,
                AntivirusPerformanceCounterSet.Instance, ScanningMode.None, services.ScannerServicePool, services.ObjectStore.GetNotNull("ObjectStore"))
                { ExclusionSettings = settings.ExclusionSettings };
            // One transformator is shared by both content factories and all three notification
            // builders.
            var transformator = new TemplateTransformator();
            // One entity provider factory, carrying the update status, serves both content
            // replacement and the notification builders.
            var entityProviderFactory = new AntivirusVsapiMessageEntityProviderFactory<VsapiMessage>(resources) { UpdateStatusSubset = settings.UpdateStatus };
            // A part is replaced rather than the whole message removed, so an infected part that
            // could not be deleted is not a reason to delete the message.
            scanner.MessageScanned += new FilterActionChooser(false) { AntivirusSettings = settings }.OnMessageScanned;
            // Handlers are subscribed in this order, with the action chooser first, so changing
            // the order changes the order of subscription.
            scanner.MessageScanned += new MailboxStatisticsWriter(services.ServerIdentityProvider, services.StatisticsDataSink).OnMessageScanned;
            // The backuper gets the configuration manager itself, not a loaded subset, and logs
            // under its own Backup category.
            scanner.MessageScanned += new MailboxMessageBackuper(services.ServerEnvironment, configuration, Log<MessageProcessorEvents>("Backup"), services.BackupObjectInserter)
                { AntivirusSettings = settings, BackupMessageFormat = Strings.GetString_Mailbox_BackupMessageFormat(resources) }.OnMessageScanned;
            // Supplies the texts that replace a deleted body and a deleted attachment, with the
            // attachment's name and plain-text MIME type.
            scanner.MessageScanned += new MailboxContentReplacer(entityProviderFactory,
                new MailboxBodyContentFactory(Strings.GetString_Mailbox_BodyDeletedContent(resources), transformator),
                new MailboxAttachmentContentFactory(Strings.GetString_Mailbox_AttachmentDeletedContent(resources), NoticeMimeType,
                    Strings.GetString_Mailbox_AttachmentDeletedName(resources), transformator)).OnMessageScanned;
            // Engine errors and engine events are logged under the Engine category, each with its
            // own format string.
            scanner.MessageScanned += new AntivirusEngineLogger<VsapiMessage>(Log<AntivirusEngineLoggerEvents>("Engine"))
            {
                AntivirusSettings = settings,
                ErrorMessageFormat = Strings.GetString_AntivirusEngine_ErrorMessageFormat(resources),
                EventRaisedMessageFormat = Strings.GetString_AntivirusEngine_EventRaisedMessageFormat(resources)
            }.OnMessageScanned;

            // Local helper: the administrator, sender and recipient builders differ only in their
            // subject and body templates, turned into template strings by the transport
            // processor's helper.
            VsapiAntivirusNotificationBuilder Builder(string subjectTemplate, string bodyTemplate) =>
                new VsapiAntivirusNotificationBuilder(transformator, entityProviderFactory,
                    TransportAntivirusProcessor.CreateNotificationTemplateStrings(resources, subjectTemplate, bodyTemplate));
            // A notice can go out by email, as a warning event to EventLogger and as a
            // notification entry to the product Logger, with both log writers using the same event
            // id and category.
            scanner.MessageProcessed += new AntivirusMessageProcessedNotifier<VsapiMessage>(services.EmailSender,
                new EventLogWriter(services.EventLogger, EventSeverity.Warning, NotificationEventId, NotificationsCategory),
                Builder(Strings.GetString_Notification_AdministratorSubject(resources), Strings.GetString_Notification_MailboxAdministratorBody(resources)),
                Builder(Strings.GetString_Notification_SenderSubject(resources), Strings.GetString_Notification_SenderBody(resources)),
                Builder(Strings.GetString_Notification_RecipientSubject(resources), Strings.GetString_Notification_MailboxRecipientBody(resources)),
                new VsapiMessageRecipientNotificationAddressListProvider(), Log<MessageProcessorEvents>(NotificationsCategory),
                new EventLogWriter(services.Logger, EventSeverity.Notification, NotificationEventId, NotificationsCategory))
            {
                // Loaded once here, like every other subset in this constructor.
                EmailSendingSettings = configuration.Load<IEmailSendingSettingsSubset>(),
                NotificationList = configuration.Load<INotificationListSubset>()
            }.HandleProcessedMessage;

            // The scanner is the only processor.
            _processors = new IHandler<ProcessorTask<VsapiMessage>>[] { scanner };
        }

        protected override IEnumerable<IHandler<PreprocessFilterTask<VsapiMessage>>> GetFilters()
        {
            return _filters;
        }

        protected override IEnumerable<IHandler<ProcessorTask<VsapiMessage>>> GetProcessors()
        {
            return _processors;
        }
    }
}
