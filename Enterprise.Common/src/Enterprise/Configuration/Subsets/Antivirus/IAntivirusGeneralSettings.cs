/*
 * Settings subset holding the on/off switch for anti-virus protection.
 */
namespace Enterprise.Configuration.Subsets.Antivirus
{
    public interface IAntivirusGeneralSettings
    {
        bool ProtectionEnabled { get; }
    }
}
