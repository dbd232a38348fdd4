/*
 * Builds the whole transport scanning chain once, in the constructor, and returns it to the base
 * processor through two getters. Settings are read from the configuration manager into one shared
 * TransportAntivirusSettings object, and every text comes from one resource provider. The same
 * settings and the same status-header factory then go to the preprocess filters, the fallback
 * processor and the scanner's event handlers. The scanner raises MessageScanned to seven attached
 * handlers and MessageProcessed to a notifier that sends e-mail and writes to two event logs.
 */
using System.Collections.Generic;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Antivirus.Notification;
using BusinessRules.Antivirus.OnProcessedActions;
using BusinessRules.Antivirus.OnScanActions;
using BusinessRules.Antivirus.PreprocessFilters;
using BusinessRules.Antivirus.ScanningTaskEventHandlers;
using BusinessRules.Scanning;
using BusinessRules.Scanning.Logging;
using BusinessRules.Scanning.Transport;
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
    /// The start for transport messages: the filters, then the fallback and scanning processors
    /// with the handlers of the scanning events, joined over the host's services. Settings are read
    /// from the configuration manager, texts from the resource file.
    /// </summary>
    public class TransportAntivirusProcessor : AntivirusTransportProcessor
    {
        /// <summary>
        /// Names the base processor's log category and is also the handler name passed to the
        /// scanning logger.
        /// </summary>
        private const string HandlerName = "Transport anti-virus";
        /// <summary>
        /// Serves as the category of both notification event-log writers and of the notifier's own
        /// logger.
        /// </summary>
        private const string NotificationsCategory = "Notifications";
        /// <summary>
        /// Both notification event-log writers are given this event id.
        /// </summary>
        private const int NotificationEventId = 0;

        /// <summary>
        /// The filters are kept in the order they are built: switch, licence, address, then
        /// antivirus stamp. GetFilters returns them in that order.
        /// </summary>
        private readonly IHandler<PreprocessFilterTask<AntivirusTransportMessage>>[] _filters;
        /// <summary>
        /// The fallback processor comes before the scanner in this array.
        /// </summary>
        private readonly IHandler<ProcessorTask<AntivirusTransportMessage>>[] _processors;

        /// <summary>
        /// The services argument is first used in the base-constructor call, where it passes
        /// through GetNotNull. The base also gets a fresh serializer provider and a logger over
        /// services.Logger under HandlerName.
        /// </summary>
        public TransportAntivirusProcessor(AntivirusProcessorServices services)
            : base(new RunTimeGenerationXmlSerializerProvider(), new ComponentLogger<MessageProcessorEvents>(services.GetNotNull("services").Logger, HandlerName))
        {
            // The configuration manager is passed through GetNotNull, so every later Load call
            // uses the returned value. The local Log function makes a new ComponentLogger of any
            // event type over services.Logger for a given category.
            var configuration = services.ConfigurationManager.GetNotNull("ConfigurationManager");
            ComponentLogger<TEvent> Log<TEvent>(string category) where TEvent : struct => new ComponentLogger<TEvent>(services.Logger, category);

            // This one resource provider feeds every localized string below and is also passed to
            // the licence filter, the scanner and the entity provider factory.
            var resources = new ResourceProvider();
            // The general and action subsets are loaded once and reused. General supplies the
            // timeout, repeat-scan, X-header and subject-prefix switches. Actions supplies the
            // error and timeout actions and the flag given to FilterActionChooser.
            var general = configuration.Load<ITransportAntivirusGeneralSettings>();
            var actions = configuration.Load<ITransportAntivirusActionSettings>();
            // This single settings object is shared by reference with every filter and handler
            // that has an AntivirusSettings property. PerformanceSettings takes its timeout and
            // repeat-scan switch from the general subset.
            var settings = new TransportAntivirusSettings
            {
                TransportGeneralSettings = general,
                TransportActionSettings = actions,
                ExclusionSettings = configuration.Load<IAntivirusExclusionSettings3>(),
                ExcludedEmailAddressesSettings = configuration.Load<IGroupExpandedAntivirusUserScanExclusions>(),
                UpdateStatus = configuration.Load<IAntivirusUpdateStatusSubset>(),
                PerformanceSettings = new AntivirusPerformanceSettings { TimeoutInSeconds = general.TimeoutInSeconds, SkipRepeatedScanning = general.SkipRepeatedScanning },
                ErrorFilterAction = actions.ErrorFilterAction,
                TimeoutFilterAction = actions.TimeoutFilterAction,
                AddXHeaders = general.AddXHeaders,
                AddSubjectPrefix = general.AddSubjectPrefix,
                ObjectDeletedSubjectPrefix = Strings.GetString_Transport_ObjectDeletedSubjectPrefix(resources)
            };
            // Sets the base processor's ExceptionMessageFormat from the resource file.
            ExceptionMessageFormat = Strings.GetString_Transport_ExceptionMessageFormat(resources);
            // One header factory, with its header name from the resource file, is shared by three
            // of the filters, the headers writer and the fallback processor.
            var headerFactory = new InterceptorStatusHeaderFactory(Strings.GetString_Transport_StatusHeaderName(resources));

            // The address filter receives this same logger for both of its logger arguments.
            var filterLogger = Log<MessageFilterEvents>("Filters");
            // Only AntivirusStampBasedFilter gets no header factory. The licence filter is the
            // only filter built over host services.
            _filters = new IHandler<PreprocessFilterTask<AntivirusTransportMessage>>[]
            {
                new TransportSwitchBasedFilter { AntivirusSettings = settings, InterceptorStatusHeaderFactory = headerFactory },
                new TransportLicenseFilter(services.ServerEnvironment, resources, services.LicensingProvider, Log<LicensingEventType>("Licensing"), services.StatisticsDataSink)
                    { AntivirusSettings = settings, InterceptorStatusHeaderFactory = headerFactory },
                new TransportAddressBasedFilter(filterLogger, filterLogger) { AntivirusSettings = settings, InterceptorStatusHeaderFactory = headerFactory },
                new AntivirusStampBasedFilter { AntivirusSettings = settings }
            };

            // Combines a logger for scanning events, the handler name, the current time, the
            // host's CSV logger and the localized processed-message text.
            var scanningLogger = new TransportScanningLogger<AntivirusTransportMessage, AntivirusScannerResult>(Log<ScanningLoggerEvents>("Scanning"),
                HandlerName, new CurrentTimeProvider(), services.ScanningCsvLogger, Strings.GetString_Transport_MessageProcessedText(resources));
            // The scanner runs with ScanningMode.None over the host's scanner service pool and
            // object store. The object store is passed through GetNotNull before use. Its
            // ExclusionSettings is then set from the shared settings.
            var scanner = new Processor<AntivirusTransportMessage, TransportAntivirusSettings>(settings, scanningLogger, resources,
                AntivirusPerformanceCounterSet.Instance, ScanningMode.None, services.ScannerServicePool, services.ObjectStore.GetNotNull("ObjectStore"))
                { ExclusionSettings = settings.ExclusionSettings };
            // The scanned-message handlers are attached in this order: action chooser, headers
            // writer, subject modifier, stamp modifier, statistics writer, backuper, engine
            // logger.
            scanner.MessageScanned += new FilterActionChooser(actions.RemoveMessageWhenCleanDeleteFails) { AntivirusSettings = settings }.OnMessageScanned;
            scanner.MessageScanned += new MessageHeadersWriter { AntivirusSettings = settings, InterceptorStatusHeaderFactory = headerFactory,
                VerdictHeaderName = Strings.GetString_Transport_VerdictHeaderName(resources) }.OnMessageScanned;
            scanner.MessageScanned += new MessageSubjectModifier { AntivirusSettings = settings }.OnMessageScanned;
            // The stamp modifier and AntivirusStampBasedFilter read the same shared settings
            // object.
            scanner.MessageScanned += new AntivirusStampModifier { AntivirusSettings = settings }.OnMessageScanned;
            scanner.MessageScanned += new TransportStatisticsWriter(services.ServerIdentityProvider, services.StatisticsDataSink).OnMessageScanned;
            // The backuper logs under the Backup category and takes its message format from the
            // resource file.
            scanner.MessageScanned += new TransportMessageBackuper(services.ServerEnvironment, configuration, Log<MessageProcessorEvents>("Backup"), services.BackupObjectInserter)
                { AntivirusSettings = settings, BackupMessageFormat = Strings.GetString_Transport_BackupMessageFormat(resources) }.OnMessageScanned;
            scanner.MessageScanned += new AntivirusEngineLogger<AntivirusTransportMessage>(Log<AntivirusEngineLoggerEvents>("Engine"))
            {
                AntivirusSettings = settings,
                ErrorMessageFormat = Strings.GetString_AntivirusEngine_ErrorMessageFormat(resources),
                EventRaisedMessageFormat = Strings.GetString_AntivirusEngine_EventRaisedMessageFormat(resources)
            }.OnMessageScanned;

            // One entity provider factory, given the update status from settings, is shared by all
            // three notification builders.
            var entityProviderFactory = new AntivirusMessageEntityProviderFactory<AntivirusTransportMessage>(resources) { UpdateStatusSubset = settings.UpdateStatus };
            // Each call makes a new TemplateTransformator. Only the subject and body templates
            // differ between the administrator, sender and recipient builders.
            AntivirusNotificationBuilder<AntivirusTransportMessage> Builder(string subjectTemplate, string bodyTemplate) =>
                new AntivirusNotificationBuilder<AntivirusTransportMessage>(new TemplateTransformator(), entityProviderFactory,
                    CreateNotificationTemplateStrings(resources, subjectTemplate, bodyTemplate));
            // The notifier takes builders in the order administrator, sender, recipient. One
            // event-log writer goes to services.EventLogger at Warning severity and the other to
            // services.Logger at Notification severity.
            scanner.MessageProcessed += new AntivirusMessageProcessedNotifier<AntivirusTransportMessage>(services.EmailSender,
                new EventLogWriter(services.EventLogger, EventSeverity.Warning, NotificationEventId, NotificationsCategory),
                Builder(Strings.GetString_Notification_AdministratorSubject(resources), Strings.GetString_Notification_AdministratorBody(resources)),
                Builder(Strings.GetString_Notification_SenderSubject(resources), Strings.GetString_Notification_SenderBody(resources)),
                Builder(Strings.GetString_Notification_RecipientSubject(resources), Strings.GetString_Notification_RecipientBody(resources)),
                new AntivirusTransportMessageRecipientNotificationAddressListProvider(), Log<MessageProcessorEvents>(NotificationsCategory),
                new EventLogWriter(services.Logger, EventSeverity.Notification, NotificationEventId, NotificationsCategory))
            {
                // The e-mail sending settings and the notification list are loaded from
                // configuration here, separately from the shared settings object.
                EmailSendingSettings = configuration.Load<IEmailSendingSettingsSubset>(),
                NotificationList = configuration.Load<INotificationListSubset>()
            }.HandleProcessedMessage;

            // The fallback processor uses the error filter action, the same action given to
            // settings.ErrorFilterAction.
            _processors = new IHandler<ProcessorTask<AntivirusTransportMessage>>[]
            {
                new TransportFallbackProcessor<AntivirusTransportMessage> { FallbackObjectAction = actions.ErrorFilterAction, InterceptorStatusHeaderFactory = headerFactory },
                scanner
            };
        }

        protected override IEnumerable<IHandler<PreprocessFilterTask<AntivirusTransportMessage>>> GetFilters()
        {
            return _filters;
        }

        protected override IEnumerable<IHandler<ProcessorTask<AntivirusTransportMessage>>> GetProcessors()
        {
            return _processors;
        }

        /// <summary>
        /// The notification texts of the resource file around the given subject and body templates.
        /// </summary>
        internal static NotificationTemplateStrings CreateNotificationTemplateStrings(IResourceProvider resources, string subjectTemplate, string bodyTemplate)
        {
            // Puts the two given templates first, followed by fourteen fixed resource strings in a
            // set order: six item-state labels, the list bullet, two quarantine texts, three
            // action texts and two object-list texts.
            return new NotificationTemplateStrings(subjectTemplate, bodyTemplate,
                Strings.GetString_Notification_InfectedItem(resources), Strings.GetString_Notification_SuspectedItem(resources),
                Strings.GetString_Notification_CorruptedItem(resources), Strings.GetString_Notification_ProtectedItem(resources),
                Strings.GetString_Notification_DeletedItem(resources), Strings.GetString_Notification_CleanedItem(resources),
                Strings.GetString_Notification_ListBullet(resources), Strings.GetString_Notification_QuarantinePositive(resources),
                Strings.GetString_Notification_QuarantineNegative(resources), Strings.GetString_Notification_Block(resources),
                Strings.GetString_Notification_Delete(resources), Strings.GetString_Notification_Pass(resources),
                Strings.GetString_Notification_DeletedObjectList(resources), Strings.GetString_Notification_CleanedObjectList(resources));
        }
    }
}
