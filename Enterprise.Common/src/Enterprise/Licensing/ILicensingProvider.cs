/*
 * Gives the current licensing status when asked.
 */
namespace Enterprise.Licensing
{
    public interface ILicensingProvider
    {
        LicensingStatusInfo GetLicensingStatusInfo();
    }
}
