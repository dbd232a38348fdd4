/*
 * Core result: filter action and the changed message properties.
 */
namespace InterceptorContext
{
    public class ResultCore
    {
        public FilterAction Action { get; set; }
        public MessagePropertySet ModifiedProperties { get; set; }
    }
}
