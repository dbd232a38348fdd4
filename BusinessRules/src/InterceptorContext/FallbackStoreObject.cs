using System;

namespace InterceptorContext
{
    /// <summary>
    /// The integration hands this content id when it could not store a message's content.
    /// </summary>
    public static class FallbackStoreObject
    {
        public static readonly Guid Id = new Guid("{6E3C1B0F-5C43-4B9E-9C33-000000000001}");
    }
}
