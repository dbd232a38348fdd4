using System;

namespace Enterprise.Configuration.UpdateNotifications
{
    /// <summary>
    /// Calls the handlers subscribed to a subset type each time a subset of that type is saved.
    /// </summary>
    public interface ISubsetUpdatedEventSource
    {
        void SubscribeToSubsetUpdatedEvent(Type subsetType, Action handler);

        void SubscribeToSubsetUpdatedEvent<TSubset>(Action handler);
    }
}
