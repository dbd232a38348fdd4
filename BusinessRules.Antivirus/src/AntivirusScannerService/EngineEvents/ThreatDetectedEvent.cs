/*
 * Wraps a threat report from the scan engine as an event record. The shared base copies the threat
 * name, type and danger from the engine's event arguments and passes those arguments on to the
 * base engine event. The two concrete classes add only constructors, so they differ by type alone.
 * The parameterless constructors leave all three threat properties at their defaults.
 */
using System;
using System.Runtime.Serialization;
using Scanning.Antivirus.Engine;
using Scanning.Antivirus.Engine.Interop;

namespace BusinessRules.Antivirus.AntivirusScannerService.EngineEvents
{
    [DataContract]
    public abstract class ThreatDetectedEventBase : EngineEventBase
    {
        protected ThreatDetectedEventBase()
        {
        }

        protected ThreatDetectedEventBase(ThreatDetectedEventArgs scanEventArgs)
            : base(scanEventArgs)
        {
            ThreatName = scanEventArgs.ThreatName;
            ThreatType = scanEventArgs.ThreatType;
            ThreatDanger = scanEventArgs.ThreatDanger;
        }

        [DataMember]
        public string ThreatName { get; private set; }

        [DataMember]
        public DetectType ThreatType { get; private set; }

        [DataMember]
        public DetectDanger ThreatDanger { get; private set; }

        /// <summary>
        /// Keeps the base text first, so the three threat fields read as an extension of the
        /// general event description.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}, ThreatName: {1}, ThreatType: {2}, ThreatDanger: {3}",
                                 base.ToString(), ThreatName, ThreatType, ThreatDanger);
        }
    }

    [Serializable]
    public class ThreatDetectedEvent : ThreatDetectedEventBase
    {
        private ThreatDetectedEvent()
        {
        }

        public ThreatDetectedEvent(ThreatDetectedEventArgs scanEventArgs)
            : base(scanEventArgs)
        {
        }
    }

    [Serializable]
    public class ThreatSuspectedEvent : ThreatDetectedEventBase
    {
        private ThreatSuspectedEvent()
        {
        }

        public ThreatSuspectedEvent(ThreatDetectedEventArgs scanEventArgs)
            : base(scanEventArgs)
        {
        }
    }
}
