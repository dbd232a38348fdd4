/*
 * Preprocess takes a message property set and Process takes a full message context.
 */
namespace InterceptorContext
{
    public interface IMessageProcessor
    {
        PreprocessResult Preprocess(MessagePropertySet propertySet);

        ProcessResult Process(MessageContext context);
    }
}
