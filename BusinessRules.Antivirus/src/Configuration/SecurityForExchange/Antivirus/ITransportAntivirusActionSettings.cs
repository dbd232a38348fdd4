using Enterprise.Configuration.Subsets.Antivirus;
using InterceptorContext;

namespace Configuration.SecurityForExchange.Antivirus
{
    public interface ITransportAntivirusActionSettings : IAntivirusActionSettings
    {
        /// <summary>
        /// For an engine error, and for a message whose content could not be stored.
        /// </summary>
        FilterAction ErrorFilterAction { get; }

        FilterAction TimeoutFilterAction { get; }

        /// <summary>
        /// Whether CleanOrStrip deletes an infected message as CleanOrDelete does.
        /// </summary>
        bool RemoveMessageWhenCleanDeleteFails { get; }
    }
}
