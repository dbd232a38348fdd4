/*
 * Task for the pre-processing stage; it adds the flag for whether full processing is needed and
 * packs it with the action and changed properties into a PreprocessResult.
 */
using Enterprise.Common.XmlSerialization;
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public sealed class PreprocessFilterTask<TMessage> : CoreTask<TMessage, PreprocessResult> 
        where TMessage : IMessage, new()
    {
        public PreprocessFilterTask(MessagePropertySet messagePropertySet,
            IXmlSerializerProvider xmlSerializerProvider)
            : base(messagePropertySet, xmlSerializerProvider)
        {
        }

        /// <summary>
        /// Starts false, so a task reports that no processing is needed unless some handler sets
        /// this to true.
        /// </summary>
        public bool IsProcessNeeded { get; set; }
        
        public override PreprocessResult GetResult()
        {
            return new PreprocessResult
                       {
                           IsProcessNeeded = IsProcessNeeded,
                           ResultCore = GetResultCore()
                       };
        }

        public override string ToString()
        {
            // Subject "Hi" gives "'Hi'"; a null subject gives "''".
            return string.Format("'{0}'", Message.Subject);
        }
    }
}
