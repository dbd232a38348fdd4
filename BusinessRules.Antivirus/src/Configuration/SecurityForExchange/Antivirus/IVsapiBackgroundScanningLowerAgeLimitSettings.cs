namespace Configuration.SecurityForExchange.Antivirus
{
    /// <summary>
    /// Whether a background scan only scans the messages of the last DayCount days.
    /// </summary>
    public interface IVsapiBackgroundScanningLowerAgeLimitSettings
    {
        bool Enabled { get; }

        int DayCount { get; }
    }
}
