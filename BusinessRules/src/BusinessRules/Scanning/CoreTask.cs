/*
 * Base for the per-message tasks handed to handlers. It builds a typed message from a property set
 * at construction and holds the action chosen for it. On request it reports that action together
 * with the properties changed on the message. Handlers edit Message and Action between
 * construction and GetResult.
 */
using Enterprise.Common;
using Enterprise.Common.XmlSerialization;
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public abstract class CoreTask<TMessage, TResult> where TMessage : IMessage, new()
    {
        private readonly IXmlSerializerProvider _xmlSerializerProvider;

        protected CoreTask(MessagePropertySet messagePropertySet,
            IXmlSerializerProvider xmlSerializerProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { xmlSerializerProvider });

            _xmlSerializerProvider = xmlSerializerProvider;
            Properties = messagePropertySet;
            // The message is filled from the property set immediately, so Message is ready before
            // any handler sees the task.
            Message =
                (TMessage)Properties.ApplyTo(new TMessage(), xmlSerializerProvider);
        }

        public TResult DefaultResult { get; set; }
        public TMessage Message { get; private set; }
        public FilterAction Action { get; set; }

        internal MessagePropertySet Properties { get; private set; }

        protected ResultCore GetResultCore()
        {
            // The property set that built Message is asked for the changes of the message as it
            // stands at this call, so edits made afterwards are not in the returned core.
            return
                new ResultCore
                {
                    Action = Action,
                    ModifiedProperties =
                        Properties.ExtractChangedProperties(Message, _xmlSerializerProvider)
                };
        }

        public abstract TResult GetResult();
    }
}
