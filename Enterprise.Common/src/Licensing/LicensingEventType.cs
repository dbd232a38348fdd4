using Enterprise.Common.Logging;

namespace Enterprise.Common.Licensing
{
    /// <summary>
    /// Licensing events to log.
    /// </summary>
    public enum LicensingEventType
    {
        [EventSeverity(EventSeverity.Error)]
        InvalidKey,

        [EventSeverity(EventSeverity.Error)]
        InvalidBases
    }
}
