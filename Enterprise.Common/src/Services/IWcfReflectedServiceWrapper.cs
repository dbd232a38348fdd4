/*
 * A disposable wrapper whose GetService returns the wrapped service as an untyped object.
 */
using System;

namespace Enterprise.Common.Services
{
	public interface IWcfReflectedServiceWrapper : IDisposable
	{
		object GetService();
	}
}
