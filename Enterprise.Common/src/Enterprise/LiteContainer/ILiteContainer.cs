using System;

namespace Enterprise.LiteContainer
{
    /// <summary>
    /// A small IoC container: one object a service type, made by its provider on first resolve.
    /// </summary>
    public interface ILiteContainer : IDisposable
    {
        event Action ProvidersRegistrationCompleted;

        void RegisterProvider(Type serviceType, Func<ILiteContainer, object> provider);

        object Resolve(Type serviceType);

        void OnProvidersRegistrationIsComplete();
    }
}
