/*
 * Scans one stored message with a pooled antivirus engine, turns the engine's events into
 * per-object descriptions, and reports the outcome through two events and the scanning log. In
 * Process the scan is timed and wrapped in performance counters, and its result feeds a context.
 * That context is filled from the engine events, passed to MessageScanned subscribers, logged, and
 * passed to MessageProcessed subscribers. Its FilterAction is then returned. The scanning mode
 * field is shared state: assigning ExclusionSettings rewrites it, and every later scan reads it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common;
using Enterprise.Common.Helpers.FlaggedEnum;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Common.PerformanceCounters;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Licensing;
using Enterprise.ObjectStore;
using Enterprise.Scanning.Antivirus;
using InterceptorContext;
using BusinessRules.Antivirus.AntivirusScannerService;
using EngineEvents = BusinessRules.Antivirus.AntivirusScannerService.EngineEvents;
using BusinessRules.Scanning;
using BusinessRules.Scanning.Logging;
using Scanning.Antivirus.Engine.Interop;
using AntivirusAction = Enterprise.Configuration.Subsets.Antivirus.AntivirusAction;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Реализация проверки сообщений и вложений в сообщениях.
    /// </summary>
    public class Processor<TMessage, TSettings> : Scanning.Processor<TMessage>, IProcessorEvents<IAntivirusMessageScanContext<TMessage, AntivirusScannerResult>>
        where TMessage : class, IMessage, new()
        where TSettings : AntivirusSettings
    {
        private readonly IObjectStore _objectStore;
        private readonly IResourceProvider _resourceProvider;
        private readonly IPerformanceCounterRepository<AntivirusScanResult> _performanceCounterRepository;
        /// <summary>
        /// Not readonly because assigning ExclusionSettings changes the archive flag after
        /// construction.
        /// </summary>
        private ScanningMode _scanningMode;
        private readonly IObjectsPool<IAntivirusScannerService> _antivirusScannerServicePool;

        public Processor(TSettings antivirusSettings, IScanningLogger<TMessage, AntivirusScannerResult> logger,
            IResourceProvider resourceProvider, IPerformanceCounterRepository<AntivirusScanResult> performanceCounterRepository,
            ScanningMode defaultScanningMode,
            IObjectsPool<IAntivirusScannerService> antivirusScannerServicePool, IObjectStore objectStore)
        {
            AdvancedGuard.CheckValuesNotNull(new { antivirusSettings, logger, resourceProvider, performanceCounterRepository, antivirusScannerServicePool });

            AntivirusSettings = antivirusSettings;
            Logger = logger;
            _resourceProvider = resourceProvider;
            _performanceCounterRepository = performanceCounterRepository;
            _scanningMode = defaultScanningMode;
            _antivirusScannerServicePool = antivirusScannerServicePool;
            _objectStore = objectStore;
        }

        /// <summary>
        /// Both events start with an empty handler, so raising them with no subscribers never hits
        /// a null delegate.
        /// </summary>
        public event Action<IAntivirusMessageScanContext<TMessage, AntivirusScannerResult>> MessageScanned = o => { };

        public event Action<IAntivirusMessageScanContext<TMessage, AntivirusScannerResult>> MessageProcessed = o => { };

        public TSettings AntivirusSettings { get; private set; }

        private IScanningLogger<TMessage, AntivirusScannerResult> Logger { get; set; }

        public IAntivirusExclusionSettings3 ExclusionSettings
        {
            get { return _antivirusExclusionSettings; }
            // The value is stored before the null check in SetupExclusionSettings runs, and each
            // assignment recomputes the scanning mode.
            set { _antivirusExclusionSettings = value; SetupExclusionSettings(value); }
        }

        private IAntivirusExclusionSettings3 _antivirusExclusionSettings;

        /// <summary>
        /// Проверить. Main method of the processor.
        /// </summary>
        /// <param name="message">Объект. Message to be scanned.</param>
        /// <returns>Действие с объектом. Action to realize with the object.</returns>
        protected override FilterAction Process(TMessage message, Guid storeObjectId, out bool updateContent, out bool failed)
        {
            // Both the opened object and the optional duplicate are disposed when Process returns,
            // so event handlers can only use them while the events are being raised.
            using (IStoreObject originalMessage = _objectStore.OpenObject(storeObjectId))
            using (var backup = AntivirusSettings.ActionSettings.SaveOriginalCopyToBackup ? originalMessage.Duplicate() : null)
            {
                var stopwatch = Stopwatch.StartNew();
                AntivirusScannerResult engineResult = ScanWithPerformanceCounters(storeObjectId);
                stopwatch.Stop();
                var context = new AntivirusMessageScanContext<TMessage>(message, originalMessage, backup, stopwatch.Elapsed) { ScanResult = engineResult };
                FillScannedObjects(context);
                // Only ScanningFailed and Timeout count as failures. Results such as InvalidBases
                // still report failed as false.
                failed = context.ScanResult.EngineResult == AntivirusScanResult.ScanningFailed || context.ScanResult.EngineResult == AntivirusScanResult.Timeout;
                // Scanned subscribers run before logging, so the context they leave behind is what
                // gets logged and what MessageProcessed subscribers see.
                this.MessageScanned(context);
                // Content is reported as changed only when the engine cleaned it. A Deleted action
                // on an object does not set this flag.
                updateContent = context.ScanResult.EngineResult == AntivirusScanResult.ContentIsCleaned;
                LogMessageProcessingResult(context);
                this.MessageProcessed(context);
                return context.FilterAction;
            }
        }

        private void ProcessEngineEvents<TEvent>(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> context,
                                                Action<ScannedObjectDescription, TEvent> process)
            where TEvent : EngineEvents.EngineEventBase
        {
            // Only events of type TEvent are taken, in the order the engine reported them.
            foreach (TEvent engineEvent in context.ScanResult.EngineEvents.OfType<TEvent>())
            {
                // Names are matched with exact ordinal equality after resolution, so all events
                // for one object must resolve to the same string to share a description.
                var objectName = ResolveObjectName(context.Message, engineEvent.ObjectName);

                ScannedObjectDescription scannedObject = context.Objects.FirstOrDefault(item => item.ObjectName == objectName);

                // The first event for an object creates its description, and later events update
                // that same entry.
                if (scannedObject == null)
                {
                    scannedObject = new ScannedObjectDescription(objectName);
                    context.Objects.Add(scannedObject);
                }

                process(scannedObject, engineEvent);
            }
        }

        private void FillScannedObjects(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> context)
        {
            // The order of these passes matters because later passes overwrite ObjectType. For
            // example, an object reported as infected and also as corrupted ends up as Corrupted.
            ProcessEngineEvents<EngineEvents.ThreatDetectedEvent>(context, (scannedObject, engineEvent) =>
            {
                scannedObject.ThreatName = engineEvent.ThreatName;
                scannedObject.ObjectType = ScannedObjectType.Infected;
            });

            ProcessEngineEvents<EngineEvents.ThreatSuspectedEvent>(context, (scannedObject, engineEvent) =>
            {
                scannedObject.ThreatName = engineEvent.ThreatName;
                scannedObject.ObjectType = ScannedObjectType.Suspected;
            });

            ProcessEngineEvents<EngineEvents.ObjectFoundToBeCorruptedEvent>(context, (scannedObject, engineEvent) =>
            {
                scannedObject.ObjectType = ScannedObjectType.Corrupted;
            });

            ProcessEngineEvents<EngineEvents.ObjectFoundToBePasswordProtectedEvent>(context, (scannedObject, engineEvent) =>
            {
                scannedObject.ObjectType = ScannedObjectType.Protected;
            });

            // Cleaned is applied after Deleted, so an object with both events ends as Cleaned.
            ProcessEngineEvents<EngineEvents.ObjectDeletedEvent>(context, (scannedObject, engineEvent) => scannedObject.Action = ScannedObjectAction.Deleted);

            ProcessEngineEvents<EngineEvents.ObjectDisinfectedEvent>(context, (scannedObject, engineEvent) => scannedObject.Action = ScannedObjectAction.Cleaned);
        }

        private void LogMessageProcessingResult(IMessageScanContext<TMessage, AntivirusScannerResult> context)
        {
            Logger.WriteMessageProcessed(context,
                AntivirusSettings.UpdateStatus.IssueDate,
                context.ScanResult.EngineResult.ToString());

            // Invalid bases are logged twice: once as the general processed entry and once as a
            // separate bases-corrupted entry that names this machine.
            if (context.ScanResult.EngineResult == AntivirusScanResult.InvalidBases)
            {
                Logger.WriteBasesCorrupted(string.Format(ResourcesStringsResourceProviderHelper.GetString_Antivirus_BasesCorruptedMessage(_resourceProvider), Environment.MachineName));
            }
        }

        /// <summary>
        /// A hook for subclasses to map engine object names onto their own naming. The default
        /// keeps the engine's name unchanged.
        /// </summary>
        protected virtual string ResolveObjectName(TMessage message, string objectName)
        {
            return objectName;
        }

        private void SetupExclusionSettings(IAntivirusExclusionSettings3 antivirusExclusionSettings)
        {
            AdvancedGuard.CheckValuesNotNull(new { antivirusExclusionSettings });

            // Heuristic archive scanning is turned on only when archives are not excluded.
            // Otherwise the flag is cleared, and the other mode flags stay as they were.
            _scanningMode = _scanningMode.SetFlags(ScanningMode.HeuristicArchivesScanning, !antivirusExclusionSettings.ExcludeArchives);
        }

        /// <summary>
        /// Maps the configured action for infected objects to the engine's cleaning mode. A value
        /// missing from this map makes the dictionary indexer throw during the scan.
        /// </summary>
        private readonly IDictionary<AntivirusAction, CleaningMode> _actionToCleaningModeMap = new Dictionary<AntivirusAction, CleaningMode>
                {
                    {AntivirusAction.Nothing, CleaningMode.Simulate},
                    {AntivirusAction.Clean, CleaningMode.Disinfect},
                    {AntivirusAction.Delete, CleaningMode.Delete}
                };

        private AntivirusScannerResult ScanWithPerformanceCounters(Guid objectId)
        {
            // The same timeout bounds both the wait for a free pooled scanner and the scan itself.
            // For example, 30 seconds allows up to 30 s for each.
            var timeout = TimeSpan.FromSeconds(AntivirusSettings.PerformanceSettings.TimeoutInSeconds);

            // The using blocks are disposed in reverse order, so the scanner goes back to the pool
            // before the counter scopes close. The timing therefore includes the wait for the
            // pool.
            using (_performanceCounterRepository.ActiveScanningThreads.Start())
            using (_performanceCounterRepository.AverageScanningTime.Start())
            using (PooledObjectHolder<IAntivirusScannerService> pooledScanner = _antivirusScannerServicePool.GetObject(timeout))
            {
                try
                {
                    AntivirusScannerResult result = pooledScanner.Value.Scan(new AntivirusScanningParameters(
                        objectId,
                        timeout,
                        _actionToCleaningModeMap[AntivirusSettings.ActionSettings.Infected],
                        _scanningMode));

                    // The per-result counter is bumped only when Scan returns normally.
                    _performanceCounterRepository[result.EngineResult].Increment();

                    return result;
                }
                finally
                {
                    // Totals are incremented in finally, so a scan that throws still counts toward
                    // TotalScanned and ScansPerSecond.
                    _performanceCounterRepository.TotalScanned.Increment();
                    _performanceCounterRepository.ScansPerSecond.Increment();
                }
            }
        }
    }
}
