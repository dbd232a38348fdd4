// Stand-in for the antivirus engine's managed API (namespace Scanning.Antivirus.Engine): the
// event arguments its scan tasks raise and the exceptions it throws, as far as the project uses
// them. Not the real engine library, which no registry serves here.
using System;

namespace Scanning.Antivirus.Engine
{
    /// <summary>
    /// What the engine does with the object after a handler has seen the event.
    /// </summary>
    public enum ScanEventResponseType
    {
        Continue,
        SkipObject
    }

    /// <summary>
    /// An event about one object; the object name is a path whose parts are joined by '/'
    /// (for example "mail.zip/inner.exe").
    /// </summary>
    public class ScanEventArgs : EventArgs
    {
        public ScanEventArgs(string objectName)
        {
            ObjectName = objectName;
        }

        public string ObjectName { get; private set; }

        public ScanEventResponseType ResponseType { get; set; }
    }

    public class OverloadedScanEventArgs<T> : ScanEventArgs
    {
        public OverloadedScanEventArgs(string objectName, T value)
            : base(objectName)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    public class ThreatDetectedEventArgs : ScanEventArgs
    {
        public ThreatDetectedEventArgs(string objectName, string threatName, Interop.DetectType threatType, Interop.DetectDanger threatDanger)
            : base(objectName)
        {
            ThreatName = threatName;
            ThreatType = threatType;
            ThreatDanger = threatDanger;
        }

        public string ThreatName { get; private set; }

        public Interop.DetectType ThreatType { get; private set; }

        public Interop.DetectDanger ThreatDanger { get; private set; }
    }

    /// <summary>
    /// Thrown when the signature bases cannot be loaded or are damaged.
    /// </summary>
    [Serializable]
    public class InvalidBasesException : Exception
    {
        public InvalidBasesException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// An engine failure with its HRESULT-like code; 0x8004025F means the scan timed out.
    /// </summary>
    [Serializable]
    public class AntivirusEngineException : Exception
    {
        public AntivirusEngineException(string message, uint errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public uint ErrorCode { get; private set; }
    }
}
