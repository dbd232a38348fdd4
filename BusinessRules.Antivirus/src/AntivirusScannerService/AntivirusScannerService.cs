/*
 * Scans a message held in the object store with the antivirus engine and returns the engine's
 * verdict together with the engine events raised during that scan. Scan opens the stored object
 * and has the engine facade build a scan task. It then hooks handlers that append converted events
 * to a list owned by that one call, runs the task, and wraps the mapped result and the list.
 * Assigning ExclusionSettings pushes a maximum depth into the facade and rebuilds the file-mask
 * patterns that the scanning-started handler checks on each object, so the settings affect scans
 * started after the assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BusinessRules.Antivirus.AntivirusScannerService.EngineEvents;
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common;
using Enterprise.Common.Text;
using Enterprise.Common.Utilities;
using Enterprise.ObjectStore;
using Enterprise.Scanning.Antivirus;
using global::Scanning.Antivirus.Engine;
using Enterprise.Common.Logging;

namespace BusinessRules.Antivirus.AntivirusScannerService
{
    public class AntivirusScannerService : IAntivirusScannerService
    {
        #region Fields

        // ReSharper disable PrivateFieldCanBeConvertedToLocalVariable
        private readonly IAntivirusEngineFacade _antivirusEngineFacade;
        private readonly IObjectStore _objectStore;
        private readonly IComponentLogger _componentLogger;
        // ReSharper restore PrivateFieldCanBeConvertedToLocalVariable

        private IAntivirusExclusionSettings3 _antivirusExclusionSettings;
        /// <summary>
        /// Empty until ExclusionSettings is assigned, so no object is skipped by name before then;
        /// the setter replaces the whole array and never edits it in place.
        /// </summary>
        private Regex[] _exclusionPatterns = new Regex[0];

        #endregion


        public AntivirusScannerService(IObjectStore objectStore, IAntivirusEngineFacade antivirusEngineFacade, IComponentLogger componentLogger)
        {
            // All three dependencies are required, and the guard rejects a null one before any
            // field is set.
            AdvancedGuard.CheckValuesNotNull(objectStore, antivirusEngineFacade, componentLogger);
            _objectStore = objectStore;
            _antivirusEngineFacade = antivirusEngineFacade;
            _componentLogger = componentLogger;
        }

        public IAntivirusExclusionSettings3 ExclusionSettings
        {
            set
            {
                // Assigning immediately reapplies the settings, and the value must not be null,
                // since SetupExclusionSettings reads its members right away.
                _antivirusExclusionSettings = value;
                SetupExclusionSettings();
            }
            get
            {
                return _antivirusExclusionSettings;
            }
        }

        #region Public methods

        public AntivirusScannerResult Scan(AntivirusScanningParameters scanningParameters)
        {
            AdvancedGuard.CheckValuesNotNull(scanningParameters);

            // The stored object stays open for the whole scan and is disposed when the block
            // exits, whether the scan returns or throws.
            using (var objectStoreObject = _objectStore.OpenObject(scanningParameters.ObjectStoreMessageId))
            {
                var scanTask = _antivirusEngineFacade.CreateScanTask(objectStoreObject, scanningParameters.TimeOut,
                    scanningParameters.CleaningMode, scanningParameters.ScanningMode);

                // The list belongs to this call alone, so events from concurrent scans do not mix;
                // handlers must be attached before the scan runs, or events raised early would not
                // be recorded.
                var engineEvents = new List<EngineEventBase>();
                SubscribeToScanTaskEvents(engineEvents, scanTask);

                var result = Scan(scanTask);

                // The task has finished by now, so the list holds each captured event in the order
                // its handler was called.
                return new AntivirusScannerResult(result, engineEvents);
            }
        }

        #endregion

        #region Private methods

        private void SetupExclusionSettings()
        {
            // For example, UseMaximumDepth true with MaximumDepth 5 passes 5, and UseMaximumDepth
            // false passes int.MaxValue.
            _antivirusEngineFacade.SetMaxDepth(_antivirusExclusionSettings.UseMaximumDepth
                ? _antivirusExclusionSettings.MaximumDepth
                : int.MaxValue);

            // Each enabled mask becomes a case-sensitive wildcard Regex, so "*.EXE" would not
            // match "file.exe"; with the list disabled the array is empty and no name is skipped.
            _exclusionPatterns = _antivirusExclusionSettings.ExcludedFileMasks.Enabled
                ? _antivirusExclusionSettings.ExcludedFileMasks.List.Select(mask =>
                        WildcardPatternFactory.Create(mask.Item, WildcardPatternMatching.CaseSensitive)).ToArray()
                : new Regex[0];
        }

        /// <summary>
        /// Runs the task synchronously and converts its interop result to AntivirusScanResult
        /// through EnumMapper; two kinds of engine failure become results instead of exceptions.
        /// </summary>
        private AntivirusScanResult Scan(IAntivirusScanningTask scanTask)
        {
            AntivirusScanResult result;
            try
            {
                result = EnumMapper.Map<global::Scanning.Antivirus.Engine.Interop.ScanResult, AntivirusScanResult>(scanTask.Scan());
            }
            catch (InvalidBasesException e)
            {
                // Invalid bases are logged and reported as a result rather than rethrown.
                result = AntivirusScanResult.InvalidBases;
                _componentLogger.WriteError(e);
            }
            catch (AntivirusEngineException e)
            {
                // Only this one engine error code is reported as Timeout, without logging; any
                // other AntivirusEngineException leaves through the bare throw with its stack
                // trace kept.
                if ((int)e.ErrorCode != -2147220897)
                {
                    throw;
                }

                result = AntivirusScanResult.Timeout;
            }
            return result;
        }

        /// <summary>
        /// Each handler wraps the engine's event args in the matching EngineEventBase subclass and
        /// adds it to engineEvents. ObjectScanningStarted is different: it steers the scan and
        /// records nothing.
        /// </summary>
        private void SubscribeToScanTaskEvents(ICollection<EngineEventBase> engineEvents, IScanningTaskEvents scanTask)
        {
            scanTask.ObjectScanningStarted += OnObjectScanningStarted;
            scanTask.ErrorOccured +=
                GetScannerEventHandler<OverloadedScanEventArgs<int>>(engineEvents, engineEvent => new ErrorOccuredEvent(engineEvent));
            scanTask.ScanDepthExceeded +=
                GetScannerEventHandler<ScanEventArgs>(engineEvents, engineEvent => new ScanDepthExceededEvent(engineEvent));
            scanTask.ObjectCleaningFailed +=
                GetScannerEventHandler<ScanEventArgs>(engineEvents, engineEvent => new ObjectCleaningFailedEvent(engineEvent));
            scanTask.ObjectDeleted +=
                GetScannerEventHandler<ScanEventArgs>(engineEvents, engineEvent => new ObjectDeletedEvent(engineEvent));
            scanTask.ObjectDisinfected +=
                GetScannerEventHandler<ScanEventArgs>(
                    engineEvents, engineEvent => new ObjectDisinfectedEvent(engineEvent));
            scanTask.ObjectFoundToBeClean +=
                GetScannerEventHandler<ScanEventArgs>(
                    engineEvents, engineEvent => new ObjectFoundToBeCleanEvent(engineEvent));
            scanTask.ObjectFoundToBeMailbase +=
                GetScannerEventHandler<ScanEventArgs>(
                    engineEvents, engineEvent => new ObjectFoundToBeMailbaseEvent(engineEvent));
            scanTask.ObjectNewSize +=
                GetScannerEventHandler<OverloadedScanEventArgs<int>>(
                    engineEvents, engineEvent => new ObjectNewSizeEvent(engineEvent));
            scanTask.ObjectFoundToBePacked +=
                GetScannerEventHandler<OverloadedScanEventArgs<string>>(
                    engineEvents, engineEvent => new ObjectFoundToBePackedEvent(engineEvent));
            scanTask.ObjectFoundToBeArchived +=
                GetScannerEventHandler<OverloadedScanEventArgs<string>>(
                    engineEvents, engineEvent => new ObjectFoundToBeArchivedEvent(engineEvent));
            scanTask.ObjectFoundToBeCorrupted +=
                GetScannerEventHandler<ScanEventArgs>(
                    engineEvents, engineEvent => new ObjectFoundToBeCorruptedEvent(engineEvent));
            scanTask.ObjectFoundToBeEncrypted +=
                GetScannerEventHandler<ScanEventArgs>(
                    engineEvents, engineEvent => new ObjectFoundToBeEncryptedEvent(engineEvent));
            scanTask.ObjectFoundToBePasswordProtected +=
                GetScannerEventHandler<ScanEventArgs>(
                    engineEvents, engineEvent => new ObjectFoundToBePasswordProtectedEvent(engineEvent));
            scanTask.CurabitityVerdict +=
                GetScannerEventHandler<OverloadedScanEventArgs<global::Scanning.Antivirus.Engine.Interop.CurabilityVerdict>>(
                    engineEvents, engineEvent => new CurabitityVerdictEvent(engineEvent));
            scanTask.ThreatDetected +=
                GetScannerEventHandler<ThreatDetectedEventArgs>(engineEvents,
                    engineEvent => new ThreatDetectedEvent(engineEvent));
            scanTask.ThreatSuspected +=
                GetScannerEventHandler<ThreatDetectedEventArgs>(engineEvents,
                    engineEvent => new ThreatSuspectedEvent(engineEvent));
        }

        /// <summary>
        /// Marks the object to be skipped when its last path segment matches any exclusion pattern;
        /// for a non-matching object, ResponseType is left as it was.
        /// </summary>
        private void OnObjectScanningStarted(object sender, ScanEventArgs eventArgs)
        {
            var objectName = ExtractObjectName(eventArgs.ObjectName);
            if (_exclusionPatterns.Any(pattern => pattern.IsMatch(objectName)))
            {
                eventArgs.ResponseType = ScanEventResponseType.SkipObject;
            }
        }

        /// <summary>
        /// Builds a closure over the per-scan list; the sender is ignored, and each raised event
        /// adds exactly one converted entry.
        /// </summary>
        private static EventHandler<TEvent> GetScannerEventHandler<TEvent>(ICollection<EngineEventBase> engineEvents, Func<TEvent, EngineEventBase> convertEvent) where TEvent: ScanEventArgs
        {
            return (_, scanEventArgs) => engineEvents.Add(convertEvent(scanEventArgs));
        }

        /// <summary>
        /// Returns the text after the last '/': "part1/part2/file.exe" gives "file.exe", a path
        /// with no '/' comes back whole, and a path ending in '/' gives an empty string.
        /// </summary>
        private static string ExtractObjectName(string objectPath)
        {
            // Scanning object path comes in form of part1/part2/etc

            Guard.CheckNotNull(objectPath, "objectPath");
            var objectName = objectPath;

            // Last part is actual name of scanning object, other parts contains number of containers
            var indexer = objectPath.LastIndexOf('/');
            if (indexer != -1)
            {
                objectName = objectName.Substring(indexer + 1);
            }
            return objectName;
        }

        #endregion
    }
}
