using System;

namespace Enterprise.ObjectStore
{
    /// <summary>
    /// Holds message contents by id, so processes hand each other an id rather than the bytes.
    /// </summary>
    public interface IObjectStore
    {
        IStoreObject CreateObject();

        IStoreObject OpenObject(Guid id);
    }
}
