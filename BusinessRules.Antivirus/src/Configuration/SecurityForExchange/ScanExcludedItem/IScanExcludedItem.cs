namespace Configuration.SecurityForExchange.ScanExcludedItem
{
    /// <summary>
    /// A recipient whose messages are not scanned: matched by address mask (Email),
    /// by the legacy Exchange DN of the mailbox or by a mailbox folder name.
    /// </summary>
    public interface IScanExcludedItem
    {
        string Email { get; }

        string DisplayName { get; }

        string LegacyExchangeDn { get; }

        string MailboxFolderName { get; }
    }
}
