/*
 * Collects service types and resolves each one, in the order added, when the container raises its
 * registration-completed event, so those objects are made then rather than on first use.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common;

namespace Enterprise.LiteContainer.EagerInitialization
{
    public sealed class EagerObjectsInitializer : IEagerObjectsInitializer
    {
        private readonly List<Type> _serviceTypes = new List<Type>();

        public EagerObjectsInitializer(ILiteContainer container)
        {
            Guard.CheckNotNull(container, "container");

            // Types added after the event has fired are not resolved here; an exception from one
            // resolve stops the rest.
            container.ProvidersRegistrationCompleted += () => _serviceTypes.ForEach(serviceType => container.Resolve(serviceType));
        }

        public void Add(Type serviceType)
        {
            Guard.CheckNotNull(serviceType, "serviceType");

            _serviceTypes.Add(serviceType);
        }
    }
}
