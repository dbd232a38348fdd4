/*
 * Two kinds of backup object: a whole message or an attachment.
 */
namespace BackupServices.ClientFacade
{
    public enum BackupObjectType
    {
        Message,
        Attachment
    }
}
