using System;
using Scanning.Antivirus.Engine;
using Scanning.Antivirus.Engine.Interop;

namespace Enterprise.Scanning.Antivirus
{
    /// <summary>
    /// The events a scan task raises for the objects it meets while scanning.
    /// </summary>
    public interface IScanningTaskEvents
    {
        /// <summary>
        /// Raised before an object is scanned; setting ResponseType to SkipObject skips it.
        /// </summary>
        event EventHandler<ScanEventArgs> ObjectScanningStarted;
        event EventHandler<OverloadedScanEventArgs<int>> ErrorOccured;
        event EventHandler<ScanEventArgs> ScanDepthExceeded;
        event EventHandler<ScanEventArgs> ObjectCleaningFailed;
        event EventHandler<ScanEventArgs> ObjectDeleted;
        event EventHandler<ScanEventArgs> ObjectDisinfected;
        event EventHandler<ScanEventArgs> ObjectFoundToBeClean;
        event EventHandler<ScanEventArgs> ObjectFoundToBeMailbase;
        event EventHandler<OverloadedScanEventArgs<int>> ObjectNewSize;
        event EventHandler<OverloadedScanEventArgs<string>> ObjectFoundToBePacked;
        event EventHandler<OverloadedScanEventArgs<string>> ObjectFoundToBeArchived;
        event EventHandler<ScanEventArgs> ObjectFoundToBeCorrupted;
        event EventHandler<ScanEventArgs> ObjectFoundToBeEncrypted;
        event EventHandler<ScanEventArgs> ObjectFoundToBePasswordProtected;
        event EventHandler<OverloadedScanEventArgs<CurabilityVerdict>> CurabitityVerdict;
        event EventHandler<ThreatDetectedEventArgs> ThreatDetected;
        event EventHandler<ThreatDetectedEventArgs> ThreatSuspected;
    }

    /// <summary>
    /// One scan of one object, created by <see cref="IAntivirusEngineFacade.CreateScanTask"/>.
    /// </summary>
    public interface IAntivirusScanningTask : IScanningTaskEvents
    {
        /// <summary>
        /// Scans the object, raising the events; throws InvalidBasesException or
        /// AntivirusEngineException when the engine fails.
        /// </summary>
        ScanResult Scan();
    }
}
