using System;

namespace Enterprise.LiteContainer.EagerInitialization
{
    /// <summary>
    /// Names the services whose objects are made as soon as the container's registration completes.
    /// </summary>
    public interface IEagerObjectsInitializer
    {
        void Add(Type serviceType);
    }
}
