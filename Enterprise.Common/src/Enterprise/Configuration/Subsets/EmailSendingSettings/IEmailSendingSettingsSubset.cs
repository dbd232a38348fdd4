/*
 * Settings subset holding the administrator's email address, as a string.
 */
namespace Enterprise.Configuration.Subsets.EmailSendingSettings
{
    public interface IEmailSendingSettingsSubset
    {
        string AdministratorEmailAddress { get; }
    }
}
