using System.Collections.Generic;
using InterceptorContext;

namespace BusinessRules.Antivirus.Notification
{
    /// <summary>
    /// Provides a list of addresses to send notifications about a message to
    /// </summary>
    /// <typeparam name="TMessage">The message type</typeparam>
    public interface IRecipientNotificationAddressListProvider<TMessage> where TMessage : IMessage
    {
        /// <summary>
        /// Gets notification recipient addresses for the specified message
        /// </summary>
        /// <param name="message">Message to get the recipients for</param>
        /// <returns>A collection of recipient addresses</returns>
        IEnumerable<string> GetNotificationRecepients(TMessage message);
    }
}
