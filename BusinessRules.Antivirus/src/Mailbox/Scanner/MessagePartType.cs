namespace Mailbox.Scanner
{
    /// <summary>
    /// Which part of a mailbox message VSAPI hands over for scanning.
    /// </summary>
    public enum MessagePartType
    {
        MessageBody,
        MessageAttachment
    }
}
