using System;
using Enterprise.Common.Interop;

namespace Enterprise.ObjectStore
{
    /// <summary>
    /// An open object of the store: a stream over its content.
    /// </summary>
    public interface IStoreObject : IStream, IDisposable
    {
        Guid Id { get; }
        long Size { get; }

        int Read(byte[] buffer, int offset, int count);

        /// <summary>
        /// A new object of the same store holding a copy of this content.
        /// </summary>
        IStoreObject Duplicate();
    }
}
