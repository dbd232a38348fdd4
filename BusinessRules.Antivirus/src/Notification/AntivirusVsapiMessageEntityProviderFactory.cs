/*
 * Creates the entity value provider used for notification subjects and bodies. Each call builds a
 * fresh nested chain: a DefaultEntitiesProvider is wrapped by an environment provider fed the
 * update status and resources, then by a message provider, and then by a VSAPI message provider.
 * The message is handed to the outer two. UpdateStatusSubset comes from the
 * AntivirusUpdateStatusAware base and must be set before the first call.
 */
#region

using Mailbox.Scanner;
using Enterprise.Common;
using Enterprise.Common.Localizing;
using Enterprise.Notifications;
using Enterprise.Notifications.Providers;

#endregion

namespace BusinessRules.Antivirus.Notification
{
    public sealed class AntivirusVsapiMessageEntityProviderFactory<TMessage> : AntivirusUpdateStatusAware,
        IAntivirusMessageEntityValueProviderFactory<TMessage>
        where TMessage : class, IVsapiMessage
    {
        private readonly IResourceProvider _resourceProvider;

        public AntivirusVsapiMessageEntityProviderFactory(IResourceProvider resourceProvider)
        {
            AdvancedGuard.CheckValuesNotNull(resourceProvider);
            _resourceProvider = resourceProvider;
        }

        /// <summary>
        /// Nothing is cached between calls. A null message is rejected first, then a missing
        /// UpdateStatusSubset is rejected through Guard.EnsureNotNull.
        /// </summary>
        public IEntityValueProvider CreateValueProvider(TMessage message)
        {
            Guard.CheckNotNull(message, "message");
            Guard.EnsureNotNull(UpdateStatusSubset, "UpdateStatusSubset");
            return new AntivirusVsapiMessageEntityProvider(new AntivirusMessageEntityProvider
                                                               (new AntivirusEnvironmentEntityProvider
                                                                    (new DefaultEntitiesProvider(),
                                                                     UpdateStatusSubset, _resourceProvider),
                                                                message),
                                                           message
                );
        }
    }
}
