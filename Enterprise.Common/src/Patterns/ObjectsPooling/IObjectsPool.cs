/*
 * Hands out pooled objects inside a PooledObjectHolder, given a wait timeout.
 */
using System;

namespace Enterprise.Common.Patterns.ObjectsPooling
{
	public interface IObjectsPool<TPooledObject>
	{
		PooledObjectHolder<TPooledObject> GetObject(TimeSpan timeOut);
	}
}
