using Enterprise.Common.Utilities;
using Scanning.Antivirus.Engine.Interop;

namespace Enterprise.Scanning.Antivirus
{
    /// <summary>
    /// The verdict of an antivirus scan. A field with an <see cref="EnumMappingAttribute"/> is the
    /// verdict for the engine's <see cref="ScanResult"/> codes it lists; the others are given by the
    /// scanner itself (time-out, invalid bases) or by the rules (disabled).
    /// </summary>
    [EnumMappingType(typeof(ScanResult))]
    public enum AntivirusScanResult
    {
        [EnumMapping(ScanResult.Ok)] Ok,
        [EnumMapping(ScanResult.NoVirus)] NoVirus,
        [EnumMapping(ScanResult.Infected)] Infected,
        Spam,
        [EnumMapping(ScanResult.Corrupted)] Corrupted,
        [EnumMapping(ScanResult.PasswordProtected)] PasswordProtected,
        [EnumMapping(ScanResult.Disinfected)] ContentIsCleaned,
        [EnumMapping(ScanResult.Error)] EngineError,
        Error,
        ScanningFailed,
        Timeout,
        InvalidBases,
        Disabled
    }
}
