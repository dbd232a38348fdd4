using Enterprise.Configuration.Subsets.Antivirus;

namespace Configuration.SecurityForExchange.Antivirus
{
    public interface ITransportAntivirusGeneralSettings : IAntivirusGeneralSettings
    {
        /// <summary>
        /// Whether the status and verdict headers are written into messages.
        /// </summary>
        bool AddXHeaders { get; }

        bool AddSubjectPrefix { get; }

        int TimeoutInSeconds { get; }

        /// <summary>
        /// Whether a message stamped as scanned with the current bases is not scanned again.
        /// </summary>
        bool SkipRepeatedScanning { get; }
    }
}
