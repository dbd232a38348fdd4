using Enterprise.Notifications;
using Enterprise.Notifications.Providers;
using InterceptorContext;

namespace BusinessRules.Antivirus.Notification
{
    /// <summary>
    /// A factory to create value providers to apply templates
    /// </summary>
    /// <typeparam name="T">The message type</typeparam>
    public interface IAntivirusMessageEntityValueProviderFactory<T> where T : IMessage
    {
        /// <summary>
        /// Creates a value provider for the specified message
        /// </summary>
        /// <param name="message">Message to create the value provider for</param>
        /// <returns>New instance of the <see cref="IEntityValueProvider"/></returns>
        IEntityValueProvider CreateValueProvider(T message);
    }
}
