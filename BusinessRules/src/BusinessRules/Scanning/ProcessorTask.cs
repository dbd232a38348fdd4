/*
 * Task for the processing stage. It builds its message from the context's property set and keeps
 * the context's content id. It reports the action, the changed properties and whether content must
 * be updated or processing failed as a ProcessResult.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.XmlSerialization;
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public sealed class ProcessorTask<TMessage> : CoreTask<TMessage, ProcessResult> where TMessage : IMessage, new()
    {
        public ProcessorTask(MessageContext context, IXmlSerializerProvider xmlSerializerProvider)
            : base(context.Properties, xmlSerializerProvider)
        {
            // ContentId decides which handler applies; FallbackProcessor compares it with
            // FallbackStoreObject.Id.
            ContentId = context.ContentId;
        }

        public Guid ContentId { get; private set; }
        public bool UpdateContent { get; set; }
        public bool Failed { get; set; }

        public override ProcessResult GetResult()
        {
            return new ProcessResult
            {
                UpdateContent = UpdateContent,
                ResultCore = GetResultCore(),
                Failed = Failed
            };
        }

        public override string ToString()
        {
            // Quotes the subject the same way PreprocessFilterTask does.
            return string.Format("'{0}'", Message.Subject);
        }
    }
}
