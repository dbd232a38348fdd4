/*
 * Resolves a service object by its Type and returns it untyped, so callers must cast it.
 */
using System;

namespace Enterprise.Common.Services
{
	public interface IProvider
	{
		object GetService(Type serviceType);
	}
}
