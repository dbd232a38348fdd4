/*
 * Builds message headers that carry an interceptor status under a header name fixed at
 * construction.
 */
using Enterprise.Common;
using Enterprise.Common.Utilities;
using InterceptorContext;

namespace BusinessRules.Scanning.Transport
{
    public class InterceptorStatusHeaderFactory
    {
        private readonly string _headerName;

        public InterceptorStatusHeaderFactory(string headerName)
        {
            Guard.CheckNotEmpty(headerName, "headerName");

            _headerName = headerName;
        }

        public MessageHeader Create(InterceptorStatus status)
        {
            // The value comes from EnumDescription.TryGet for the status, with string.Empty passed
            // as its second argument.
            return new MessageHeader { Name = _headerName, Value = EnumDescription.TryGet(status, string.Empty) };
        }
    }
}
