using Enterprise.Notifications;
using Mailbox.Scanner;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// A <see cref="IVsapiMessage"/> content factory to create new message for antivirus notification
    /// </summary>
    public interface IVsapiMessageContentFactory
    {
        /// <summary>
        /// Creates new message content
        /// </summary>
        /// <param name="message">Scanned message</param>
        /// <param name="valueProvider">The value provider with properties of the message</param>
        /// <returns>New message body text</returns>
        string CreateNewContent(IVsapiMessage message, IEntityValueProvider valueProvider);

        /// <summary>
        /// Update original message properties
        /// </summary>
        /// <param name="message">Original message to update</param>
        /// <param name="valueProvider">The value provider with properties of the message</param>
        void UpdateMessageProperties(IVsapiMessage message, IEntityValueProvider valueProvider);
    }
}
