using Enterprise.Configuration.Subsets.Antivirus;

namespace Configuration.SecurityForExchange.Antivirus
{
    public interface ITransportAntivirusActionSettings : IAntivirusActionSettings
    {
    }
}
