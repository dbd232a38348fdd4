/*
 * Data contract that carries the outcome of one antivirus scan: the engine's result plus the list
 * of engine events raised during the scan, kept in order. The KnownType attributes name the
 * concrete event subclasses so that a data contract serializer can write and read them through the
 * list typed as EngineEventBase. A subclass missing from that list cannot be serialized through
 * it. ToString turns the result and each event into one diagnostic line.
 */
using System.Linq;
using Enterprise.Common.Collections;

namespace BusinessRules.Antivirus.AntivirusScannerService
{
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.CurabitityVerdictEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ErrorOccuredEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectCleaningFailedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectDeletedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectDisinfectedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectFoundToBeArchivedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectFoundToBeCleanEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectFoundToBeCorruptedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectFoundToBeEncryptedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectFoundToBeMailbaseEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectFoundToBePackedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectFoundToBePasswordProtectedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ObjectNewSizeEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ScanDepthExceededEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ThreatDetectedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(BusinessRules.Antivirus.AntivirusScannerService.EngineEvents.ThreatSuspectedEvent))]
    [System.Runtime.Serialization.DataContract]
    public class AntivirusScannerResult
    {
        // Starts with an empty event list, so code that builds the result this way can add events
        // directly. A data contract serializer does not run this constructor, so a deserialized
        // instance gets its list only from the serialized data.
        public AntivirusScannerResult()
        {
            EngineEvents = new System.Collections.Generic.List<EngineEvents.EngineEventBase>();
        }

        // Only the event list is null-checked. The list passed in is stored as it is, not copied,
        // so later changes to the caller's list show up in this result.
        public AntivirusScannerResult(Enterprise.Scanning.Antivirus.AntivirusScanResult engineResult, System.Collections.Generic.List<EngineEvents.EngineEventBase> engineEvents)
        {
            Enterprise.Common.AdvancedGuard.CheckValuesNotNull(new { EngineEvents = engineEvents });
            this.EngineResult = engineResult;
            this.EngineEvents = engineEvents;
        }

        [System.Runtime.Serialization.DataMember]
        public Enterprise.Scanning.Antivirus.AntivirusScanResult EngineResult { get; set; }

        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.List<EngineEvents.EngineEventBase> EngineEvents { get; private set; }

        // Each event is written as its type name followed by its own ToString in parentheses, and
        // the events are joined with ";". For example, two events give "EngineResult: X,
        // EngineEvents: ThreatDetectedEvent (a);ObjectDeletedEvent (b)".
        public override string ToString()
        {
            return string.Format("EngineResult: {0}, EngineEvents: {1}", EngineResult, 
                EngineEvents.Select(engineEvent => string.Format("{0} ({1})", engineEvent.GetType().Name, engineEvent)).JoinToString(";"));
        }
    }
}
