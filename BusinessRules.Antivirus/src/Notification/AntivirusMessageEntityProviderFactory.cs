/*
 * Builds the entity value provider used for antivirus notifications about a message. Each call
 * wraps default entities, the current update status and the resources in an environment provider,
 * then wraps that together with the message. Nothing is cached between calls.
 */
using Enterprise.Common;
using Enterprise.Common.Localizing;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Notifications;
using Enterprise.Notifications.Providers;
using InterceptorContext;

namespace BusinessRules.Antivirus.Notification
{
    public class AntivirusUpdateStatusAware
    {
        /// <summary>
        /// Assigned from outside; the factory reads it on each CreateValueProvider call, so a later
        /// assignment affects only later providers.
        /// </summary>
        public IAntivirusUpdateStatusSubset UpdateStatusSubset { get; set; }
    }

    public sealed class AntivirusMessageEntityProviderFactory<TMessage> : AntivirusUpdateStatusAware,
                                                                          IAntivirusMessageEntityValueProviderFactory<
                                                                              TMessage> where TMessage : class, IMessage
    {
        private readonly IResourceProvider _resourceProvider;

        public AntivirusMessageEntityProviderFactory(IResourceProvider resourceProvider)
        {
            AdvancedGuard.CheckValuesNotNull(resourceProvider);
            _resourceProvider = resourceProvider;
        }

        public IEntityValueProvider CreateValueProvider(TMessage message)
        {
            Guard.CheckNotNull(message, "message");
            // UpdateStatusSubset comes through a property, not the constructor, so it is checked
            // here on every call.
            Guard.EnsureNotNull(UpdateStatusSubset, "UpdateStatusSubset");

            var entityProvider = new AntivirusEnvironmentEntityProvider(
                new DefaultEntitiesProvider(), UpdateStatusSubset, _resourceProvider);

            return new AntivirusMessageEntityProvider(entityProvider, message);
        }
    }
}
