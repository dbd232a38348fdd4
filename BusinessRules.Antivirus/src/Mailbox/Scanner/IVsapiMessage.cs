namespace Mailbox.Scanner
{
    /// <summary>
    /// A part of a mailbox message that VSAPI hands over for scanning.
    /// </summary>
    public interface IVsapiMessage : InterceptorContext.IMessage
    {
        string DatabaseName { get; }

        string MailboxName { get; }

        string FolderName { get; }

        string ReceivedByEmailAddress { get; }

        string DisplayName { get; set; }

        string FileName { get; set; }

        string MimeType { get; set; }

        /// <summary>
        /// Null when the part is Unicode.
        /// </summary>
        int? Codepage { get; }
    }
}
