namespace Configuration.SecurityForExchange.Antivirus
{
    /// <summary>
    /// The VSAPI settings as the product's configuration holds them.
    /// </summary>
    public interface IVsapiScanningSettings
    {
        bool Enabled { get; set; }

        bool BackgroundScanningAttachmentMessagesOnly { get; set; }

        /// <summary>
        /// Whether a background scan stops after StoppingInterval hours.
        /// </summary>
        bool EnableStopping { get; }

        int StoppingInterval { get; }
    }
}
