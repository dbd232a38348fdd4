// Stand-in for the antivirus engine's interop enumerations (namespace
// Scanning.Antivirus.Engine.Interop), as far as the project uses them. Not the real engine
// library, which no registry serves here.
using System;

namespace Scanning.Antivirus.Engine.Interop
{
    /// <summary>
    /// The verdict of a scan task: Ok when nothing was found, NoVirus when every threat found was
    /// removed, Disinfected when the content was cleaned in place.
    /// </summary>
    public enum ScanResult
    {
        Ok,
        NoVirus,
        Infected,
        Corrupted,
        PasswordProtected,
        Disinfected,
        Error
    }

    /// <summary>
    /// What the engine does with a threat it finds: only report it, disinfect it or delete it.
    /// </summary>
    public enum CleaningMode
    {
        Simulate,
        Disinfect,
        Delete
    }

    [Flags]
    public enum ScanningMode
    {
        None = 0,
        HeuristicArchivesScanning = 1
    }

    public enum CurabilityVerdict
    {
        Incurable
    }

    public enum DetectType
    {
        Virus
    }

    public enum DetectDanger
    {
        High
    }
}
