/*
 * Supplies a WCF address string per service type, while GetServiceBinding takes no type, so its
 * Binding is not chosen per service.
 */
using System;
using System.ServiceModel.Channels;

namespace Enterprise.Common.Services
{
    public interface IWcfServiceEndpointDescriber
    {
        String GetServiceAddress(Type serviceType);

        Binding GetServiceBinding();
    }
}
