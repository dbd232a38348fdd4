/*
 * Presents a pool of event raisers as a single raiser: each RaiseSubsetUpdatedEvent call borrows
 * one pooled raiser, forwards the subset type to it and releases its holder afterwards.
 */
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Configuration.UpdateNotifications;

namespace BusinessRules.Scanning
{
    public class RemoteSubsetUpdatedEventRaiserAdapterForPool : ObjectsPoolAdapterBase<IRemoteSubsetUpdatedEventRaiser>,
                                                                IRemoteSubsetUpdatedEventRaiser
    {
        public RemoteSubsetUpdatedEventRaiserAdapterForPool(
            IObjectsPool<IRemoteSubsetUpdatedEventRaiser> objectsPool) : base(objectsPool)
        {
        }

        public void RaiseSubsetUpdatedEvent(string subsetType)
        {
            ExecuteAction(adaptee => adaptee.RaiseSubsetUpdatedEvent(subsetType));
        }
    }
}
