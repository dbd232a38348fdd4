using System.Collections.Generic;
using BusinessRules.Antivirus.AntivirusScannerService;
using Enterprise.Common.Mailing;

namespace BusinessRules.Antivirus.Notification
{
    /// <summary>
    /// An interface for a notification builder
    /// </summary>
    public interface IAntivirusNotificationBuilder<TMessage> where TMessage : InterceptorContext.IMessage
    {
        /// <summary>
        /// Creates a notification using the provided message information.
        /// </summary>
        /// <param name="context">The <see cref="IAntivirusMessageScanContext{TMessage,TScanResult}"/>, that has a scanned message to create the notification for</param>
        /// <param name="addresses">Recepient addresses</param>
        /// <returns>The <see cref="IEmailMessage"/> with the notification about the scanned message</returns>
        IEmailMessage CreateMessage(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> context, IEnumerable<string> addresses);
    } 
}
