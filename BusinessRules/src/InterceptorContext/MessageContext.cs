using System;

namespace InterceptorContext
{
    /// <summary>
    /// A message's properties and the object store id of its content.
    /// </summary>
    public class MessageContext
    {
        public MessagePropertySet Properties { get; set; }
        public Guid ContentId { get; set; }
    }
}
