using Enterprise.Notifications;
using Enterprise.Notifications.Providers;
using InterceptorContext;

namespace BusinessRules.Antivirus.Notification
{
    /// <summary>
    /// Provides a set of message properties
    /// </summary>
    public sealed class AntivirusMessageEntityProvider : EntityProviderBase
    {
        /// <summary>
        /// These are placeholder names used in notification templates; renaming one breaks the
        /// templates that use it.
        /// </summary>
        private const string Subject = "SUBJECT";
        private const string From = "FROM";
        private const string To = "TO";
        private const string Cc = "CC";
        private const string Received = "RECV_TIME";
        private const string ServerName = "SERVER_NAME";

        /// <summary>
        /// Initializes a new instance of the <see cref="AntivirusMessageEntityProvider"/> class
        /// </summary>
        /// <param name="baseProvider">The <see cref="IEntityValueProvider">provider</see> asked for the other entities</param>
        /// <param name="message">A <see cref="IMessage">message</see> to retrieve properties from</param>
        public AntivirusMessageEntityProvider(
            IEntityValueProvider baseProvider, IMessage message)
            : base(baseProvider)
        {
            RegisterGetProperty(Subject, () => message.Subject);
            RegisterGetProperty(From, () => message.From);
            RegisterGetProperty(To, () => message.To);
            RegisterGetProperty(Cc, () => message.Cc);
            // A missing delivery time becomes DateTime.MinValue converted to UTC, not an empty
            // value.
            RegisterGetProperty(Received, () => message.DeliveryTime.GetValueOrDefault().ToUniversalTime().ToString());
            RegisterGetProperty(ServerName, () => message.ServerName);
        }
    }
}
