/*
 * Mailbox general settings; their timeout feeds the scanning performance settings.
 */
using Enterprise.Configuration.Subsets.Antivirus;

namespace Configuration.SecurityForExchange.Antivirus
{
    public interface IMailboxAntivirusGeneralSettings : IAntivirusGeneralSettings
    {
        int TimeoutInSeconds { get; }
    }
}
