/*
 * Builds an IWcfReflectedServiceWrapper for a service Type and its endpoint describer.
 */
using System;

namespace Enterprise.Common.Services
{
	public interface IWcfReflectedServiceWrapperFactory 
	{
		IWcfReflectedServiceWrapper Create(Type serviceType, IWcfServiceEndpointDescriber wcfServiceEndpointDescriber);
	}
}
