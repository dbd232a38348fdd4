using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning;
using BusinessRules.Antivirus.Notification;
using BusinessRules.Scanning.Logging;
using Common.PerformanceCounters;
using Enterprise.Common;
using Enterprise.Common.Localizing;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Licensing;
using Enterprise.ObjectStore;
using Enterprise.Scanning;
using Enterprise.Scanning.Antivirus;
using Enterprise.Statistics;
using global::Scanning.Antivirus.Engine.Interop;
using Common;

namespace BusinessRules.Antivirus {
    /// <summary>
    /// Represents a Vsapi processor
    /// </summary>
    /// <typeparam name="TSettings">The settings type</typeparam>
    public class VsapiProcessor<TSettings> : Processor<VsapiMessage, TSettings> where TSettings : AntivirusSettings {
        /// <summary>
        /// Initializes a new instance of the <see cref="VsapiProcessor{TSettings}"/> class
        /// </summary>
        public VsapiProcessor(
            TSettings antivirusSettings,
            IScanningLogger<VsapiMessage, AntivirusScannerResult> logger,
            IResourceProvider resourceProvider,
            IPerformanceCounterRepository<AntivirusScanResult> performanceCounterRepository,
            ScanningMode defaultScanningMode,
            IObjectsPool<IAntivirusScannerService> antivirusScannerServicePool,
            IObjectStore objectStore)
            : base(antivirusSettings, logger, resourceProvider, performanceCounterRepository, defaultScanningMode, antivirusScannerServicePool, objectStore)
        {
        }

        /// <summary>
        /// The separator joins the part's file name to the name of the inner object the engine
        /// reports.
        /// </summary>
        private const string ObjectPathComponentsDivider = "/";

        /// <summary>
        /// Resolves a full name of the message file
        /// </summary>
        /// <param name="message">Message that has been scanned</param>
        /// <param name="objectName">The name of the object that has been scanned</param>
        protected override string ResolveObjectName(VsapiMessage message, string objectName)
        {
            // FileName is empty for message bodies by default, so bodies fall back to the base
            // naming.
            var scannedPathInMessage = message.FileName;
            if (string.IsNullOrEmpty(scannedPathInMessage) == false)
            {
                // For example, "docs.zip" and "a.exe" give "docs.zip/a.exe", so the archive is
                // named together with the item found inside it.
                return scannedPathInMessage + ObjectPathComponentsDivider + objectName;
            }
            return base.ResolveObjectName(message, objectName);
        }
    }
}
