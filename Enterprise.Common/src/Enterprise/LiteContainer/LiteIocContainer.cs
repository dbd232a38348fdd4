/*
 * Maps each service type to a provider delegate, calls the provider on the first Resolve of that
 * type, and caches the object for later calls. Providers must be registered before
 * OnProvidersRegistrationIsComplete; after that, only resolution works. Objects that implement
 * IDisposable are tracked in creation order and disposed newest first, so an object is disposed
 * before the objects it resolved while it was being made.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace Enterprise.LiteContainer
{
    /// <summary>
    /// Makes each service's object once, on first resolve, and disposes the objects it made in reverse order.
    /// </summary>
    public sealed class LiteIocContainer : ILiteContainer
    {
        private readonly IComponentLogger _logger;
        /// <summary>
        /// Registering a type again replaces its provider.
        /// </summary>
        private readonly Dictionary<Type, Func<ILiteContainer, object>> _providers = new Dictionary<Type, Func<ILiteContainer, object>>();
        /// <summary>
        /// Also the lock that serializes Resolve.
        /// </summary>
        private readonly Dictionary<Type, object> _objects = new Dictionary<Type, object>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private bool _isRegistrationComplete;

        public LiteIocContainer(IComponentLogger logger)
        {
            Guard.CheckNotNull(logger, "logger");

            _logger = logger;
        }

        public event Action ProvidersRegistrationCompleted = () => { };

        public void RegisterProvider(Type serviceType, Func<ILiteContainer, object> provider)
        {
            AdvancedGuard.CheckValuesNotNull(new { serviceType, provider });
            Guard.CheckInvariant(!_isRegistrationComplete, "providers are registered before the registration completes");

            _providers[serviceType] = provider;
        }

        public object Resolve(Type serviceType)
        {
            Guard.CheckNotNull(serviceType, "serviceType");

            // The lock is re-entrant, so a provider may resolve its dependencies from inside this
            // call; other threads wait, so each provider runs once.
            lock (_objects)
            {
                object result;
                if (_objects.TryGetValue(serviceType, out result))
                {
                    return result;
                }
                Func<ILiteContainer, object> provider;
                if (!_providers.TryGetValue(serviceType, out provider))
                {
                    throw new InvalidOperationException("No provider is registered for " + serviceType);
                }
                // If the provider throws, nothing is cached and the next Resolve calls it again.
                result = provider(this);
                _objects.Add(serviceType, result);
                if (result is IDisposable)
                {
                    _disposables.Add((IDisposable)result);
                }
                return result;
            }
        }

        public void OnProvidersRegistrationIsComplete()
        {
            // The flag is set before the event is raised, so handlers can resolve but can no
            // longer register.
            _isRegistrationComplete = true;
            ProvidersRegistrationCompleted();
        }

        public void Dispose()
        {
            // An error from one object is logged, and the remaining objects are still disposed.
            for (var index = _disposables.Count - 1; index >= 0; index--)
            {
                try
                {
                    _disposables[index].Dispose();
                }
                catch (Exception exception)
                {
                    _logger.WriteError(exception);
                }
            }
            _disposables.Clear();
        }
    }
}
