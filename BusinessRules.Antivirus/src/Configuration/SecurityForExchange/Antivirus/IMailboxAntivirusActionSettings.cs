/*
 * Mailbox action settings, extending the shared ones with the filter actions taken after an engine
 * error or a timeout.
 */
using Enterprise.Configuration.Subsets.Antivirus;
using InterceptorContext;

namespace Configuration.SecurityForExchange.Antivirus
{
    public interface IMailboxAntivirusActionSettings : IAntivirusActionSettings
    {
        /// <summary>
        /// For an engine error.
        /// </summary>
        FilterAction ErrorFilterAction { get; }

        FilterAction TimeoutFilterAction { get; }
    }
}
