namespace BusinessRules.Antivirus.ScanningTaskEventHandlers
{
    /// <summary>
    /// AV engine event handler specific events
    /// </summary>
    public enum AntivirusEngineLoggerEvents
    {
        /// <summary>
        /// Unknown event occurred
        /// </summary>
        UnknownEventOccured,

        /// <summary>
        /// Error occurred
        /// </summary>
        ErrorOccured,

        /// <summary>
        /// Object scanning started
        /// </summary>
        ObjectScanningStarted,

        /// <summary>
        /// Scanning result reported
        /// </summary>
        ScanResultReported,

        /// <summary>
        /// Raw data supplied
        /// </summary>
        RawDataSupplied,

        /// <summary>
        /// Scan depth exceeded
        /// </summary>
        ScanDepthExceeded,

        /// <summary>
        /// Object cleaning failed
        /// </summary>
        ObjectCleaningFailed,

        /// <summary>
        /// Object deleted
        /// </summary>
        ObjectDeleted,

        /// <summary>
        /// Object disinfected
        /// </summary>
        ObjectDisinfected,

        /// <summary>
        /// Object found to be clean
        /// </summary>
        ObjectFoundToBeClean,

        /// <summary>
        /// Object found to be mail base
        /// </summary>
        ObjectFoundToBeMailbase,

        /// <summary>
        /// Object new size
        /// </summary>
        ObjectNewSize,

        /// <summary>
        /// Object found to be packed
        /// </summary>
        ObjectFoundToBePacked,

        /// <summary>
        /// Object found to be archived
        /// </summary>
        ObjectFoundToBeArchived,

        /// <summary>
        /// Object found to be corrupted
        /// </summary>
        ObjectFoundToBeCorrupted,

        /// <summary>
        /// Object found to be encrypted
        /// </summary>
        ObjectFoundToBeEncrypted,

        /// <summary>
        /// Object found to be password protected
        /// </summary>
        ObjectFoundToBePasswordProtected,

        /// <summary>
        /// Curabitity verdict
        /// </summary>
        CurabitityVerdict,

        /// <summary>
        /// Action on threat requested
        /// </summary>
        ActionOnThreatRequesting,

        /// <summary>
        /// Threat detected
        /// </summary>
        ThreatDetected,

        /// <summary>
        /// Threat detecting
        /// </summary>
        ThreatDetecting,

        /// <summary>
        /// Threat suspected
        /// </summary>
        ThreatSuspected,

        /// <summary>
        /// Password requested
        /// </summary>
        PasswordRequesting
    }
}
