using System;
using Enterprise.ObjectStore;
using Scanning.Antivirus.Engine.Interop;

namespace Enterprise.Scanning.Antivirus
{
    /// <summary>
    /// The antivirus engine as the scanner sees it.
    /// </summary>
    public interface IAntivirusEngineFacade
    {
        /// <summary>
        /// A task that scans the object's content when its Scan is called; subscribe to its events
        /// first.
        /// </summary>
        IAntivirusScanningTask CreateScanTask(IStoreObject storeObject, TimeSpan timeOut, CleaningMode cleaningMode, ScanningMode scanningMode);

        /// <summary>
        /// How deep the engine goes into nested containers (archives in archives).
        /// </summary>
        void SetMaxDepth(int maxDepth);
    }
}
