/*
 * Immutable pair of an engine ScanResult and a flag saying whether that scan timed out; both
 * values are set only by the constructor.
 */
using Scanning.Antivirus.Engine.Interop;

namespace BusinessRules.Antivirus
{
    internal class ProcessItem
    {
        public ProcessItem(ScanResult scanResult, bool isScanTimedOut)
        {
            ScanResult = scanResult;
            IsScanTimedOut = isScanTimedOut;
        }

        public ScanResult ScanResult { get; private set; }

        public bool IsScanTimedOut { get; private set; }
    }
}
