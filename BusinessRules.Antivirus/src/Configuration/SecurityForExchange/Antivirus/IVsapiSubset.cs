namespace Configuration.SecurityForExchange.Antivirus
{
    /// <summary>
    /// The VSAPI settings as the registry holds them.
    /// </summary>
    public interface IVsapiSubset
    {
        bool Enabled { get; set; }

        bool BackgroundScanningAttachmentMessagesOnly { get; set; }
    }
}
