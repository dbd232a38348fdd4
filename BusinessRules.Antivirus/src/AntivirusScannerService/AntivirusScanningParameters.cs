/*
 * Holds the inputs of one antivirus scan: the object store entry to open, the timeout, and the
 * cleaning and scanning modes handed to the engine when the scan task is created.
 */
using System;
using global::Scanning.Antivirus.Engine.Interop;

namespace BusinessRules.Antivirus.AntivirusScannerService
{
    [Serializable]
    public class AntivirusScanningParameters
    {
        /// <summary>
        /// Only the constructors assign the private setters, and this parameterless one leaves
        /// every property at its default.
        /// </summary>
        AntivirusScanningParameters()
        {
           
        }

        public AntivirusScanningParameters(Guid objectStoreMessageId, TimeSpan timeOut, CleaningMode cleaningMode, ScanningMode scanningMode)
        {
            ObjectStoreMessageId = objectStoreMessageId;
            TimeOut = timeOut;
            CleaningMode = cleaningMode;
            ScanningMode = scanningMode;
        }

        public Guid ObjectStoreMessageId { get; private set; }
        public TimeSpan TimeOut { get; private set; }
        public CleaningMode CleaningMode { get; private set; }
        public ScanningMode ScanningMode { get; private set; }

    }
}
