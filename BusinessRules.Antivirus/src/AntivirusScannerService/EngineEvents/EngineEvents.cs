/*
 * Defines the records that AntivirusScannerService keeps for engine notifications raised during a
 * scan. EngineEventBase copies the object name and response type from the engine's event args at
 * construction. Each subclass stands for one kind of notification, and some also copy the extra
 * value their args carry. Because the copy is made when the handler runs, later changes to the
 * same args are not reflected in the record.
 */
using System;
using System.Runtime.Serialization;
using Enterprise.Common;
using global::Scanning.Antivirus.Engine;

namespace BusinessRules.Antivirus.AntivirusScannerService.EngineEvents
{
    #region EngineEventBase

    [DataContract]
    public abstract class EngineEventBase
    {
        protected EngineEventBase() {}

        /// <summary>
        /// The guard throws on null args, and ResponseType is captured as it stands at the moment
        /// the record is built.
        /// </summary>
        protected EngineEventBase(ScanEventArgs scanEventArgs)
        {
            AdvancedGuard.CheckValuesNotNull(scanEventArgs);
            ResponseType = scanEventArgs.ResponseType;
            ObjectName = scanEventArgs.ObjectName;
        }

        /// <summary>
        /// Unlike ObjectName, this can be changed after construction.
        /// </summary>
        [DataMember]
        public ScanEventResponseType ResponseType { get; set; }

        /// <summary>
        /// Only these two properties are marked DataMember; the values added by subclasses carry no
        /// such attribute.
        /// </summary>
        [DataMember]
        public string ObjectName { get; private set; }

        public override string ToString()
        {
            // For example, SkipObject and "file.exe" give "ResponseType: SkipObject, ObjectName:
            // file.exe"; subclasses with a value append it after this text.
            return string.Format("ResponseType: {0}, ObjectName: {1}", ResponseType, ObjectName);
        }
    }

    #endregion

    /// <summary>
    /// The subclasses without extra data add nothing to the base but their type, which alone tells
    /// which notification occurred.
    /// </summary>
    [Serializable]
    public class ScanDepthExceededEvent : EngineEventBase
    {
        ScanDepthExceededEvent() {}

        public ScanDepthExceededEvent(ScanEventArgs scanEventArgs) : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectCleaningFailedEvent : EngineEventBase
    {
        ObjectCleaningFailedEvent() {}

        public ObjectCleaningFailedEvent(ScanEventArgs scanEventArgs) : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectFoundToBeMailbaseEvent : EngineEventBase
    {
        ObjectFoundToBeMailbaseEvent() {}

        public ObjectFoundToBeMailbaseEvent(ScanEventArgs scanEventArgs) : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectFoundToBeCleanEvent : EngineEventBase
    {
        ObjectFoundToBeCleanEvent() {}

        public ObjectFoundToBeCleanEvent(ScanEventArgs scanEventArgs)
            : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectFoundToBePackedEvent : EngineEventBase
    {
        ObjectFoundToBePackedEvent() {}

        /// <summary>
        /// Keeps the string value carried by the engine's args as Parameter.
        /// </summary>
        public ObjectFoundToBePackedEvent(OverloadedScanEventArgs<string> scanEventArgs)
            : base(scanEventArgs)
        {
            Parameter = scanEventArgs.Value;
        }

        public string Parameter { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}, Parameter: {1}", base.ToString(), Parameter);
        }
    }

    [Serializable]
    public class ObjectFoundToBeArchivedEvent : EngineEventBase
    {
        ObjectFoundToBeArchivedEvent() {}

        /// <summary>
        /// Same shape as ObjectFoundToBePackedEvent: it stores the args' string value as Parameter.
        /// </summary>
        public ObjectFoundToBeArchivedEvent(OverloadedScanEventArgs<string> scanEventArgs)
            : base(scanEventArgs)
        {
            Parameter = scanEventArgs.Value;
        }

        public string Parameter { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}, Parameter: {1}", base.ToString(), Parameter);
        }
    }

    [Serializable]
    public class ObjectFoundToBeCorruptedEvent : EngineEventBase
    {
        ObjectFoundToBeCorruptedEvent() {}

        public ObjectFoundToBeCorruptedEvent(ScanEventArgs scanEventArgs) : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectFoundToBeEncryptedEvent : EngineEventBase
    {
        ObjectFoundToBeEncryptedEvent() {}

        public ObjectFoundToBeEncryptedEvent(ScanEventArgs scanEventArgs)
            : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectFoundToBePasswordProtectedEvent : EngineEventBase
    {
        ObjectFoundToBePasswordProtectedEvent() {}

        public ObjectFoundToBePasswordProtectedEvent(ScanEventArgs scanEventArgs) : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectDisinfectedEvent : EngineEventBase
    {
        ObjectDisinfectedEvent() {}

        public ObjectDisinfectedEvent(ScanEventArgs scanEventArgs) : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectDeletedEvent : EngineEventBase
    {
        ObjectDeletedEvent() {}

        public ObjectDeletedEvent(ScanEventArgs scanEventArgs) : base(scanEventArgs) {}
    }

    [Serializable]
    public class ObjectNewSizeEvent : EngineEventBase
    {
        /// <summary>
        /// Unlike most siblings, this parameterless constructor is public, so an instance made
        /// through it has NewSize 0 and a null ObjectName.
        /// </summary>
        public ObjectNewSizeEvent() {}

        public ObjectNewSizeEvent(OverloadedScanEventArgs<int> eventArgs) : base(eventArgs)
        {
            NewSize = eventArgs.Value;
        }

        public int NewSize { get; private set; }

        public override string ToString()
        {
            // For example, SkipObject, "a.txt" and size 1024 give "ResponseType: SkipObject,
            // ObjectName: a.txt, NewSize: 1024".
            return string.Format("{0}, NewSize: {1}", base.ToString(), NewSize);
        }
    }

    [Serializable]
    public class CurabitityVerdictEvent : EngineEventBase
    {
        /// <summary>
        /// This constructor is also public, and an instance built with it holds the enum's zero
        /// value as CurabilityVerdict.
        /// </summary>
        public CurabitityVerdictEvent() {}

        public CurabitityVerdictEvent(OverloadedScanEventArgs<global::Scanning.Antivirus.Engine.Interop.CurabilityVerdict> scanEventArgs)
            : base(scanEventArgs)
        {
            CurabilityVerdict = scanEventArgs.Value;
        }

        public global::Scanning.Antivirus.Engine.Interop.CurabilityVerdict CurabilityVerdict { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}, CurabilityVerdict: {1}", base.ToString(), CurabilityVerdict);
        }
    }

    [Serializable]
    public class ErrorOccuredEvent : EngineEventBase
    {
        ErrorOccuredEvent() {}

        public ErrorOccuredEvent(OverloadedScanEventArgs<int> eventArgs) : base(eventArgs)
        {
            // Stores the integer carried by the engine's error args as given, with no mapping.
            ErrorCode = eventArgs.Value;
        }

        public int ErrorCode { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}, ErrorCode: {1}", base.ToString(), ErrorCode);
        }
    }
}
