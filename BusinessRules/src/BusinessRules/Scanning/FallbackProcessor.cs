/*
 * Handler that claims only the task whose content id equals FallbackStoreObject.Id, runs an
 * overridable property hook, then sets the task's action to FallbackObjectAction.
 */
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public class FallbackProcessor<TMessage> : IHandler<ProcessorTask<TMessage>>
        where TMessage : IMessage, new()
    {
        public bool CanHandle(ProcessorTask<TMessage> task)
        {
            return task.ContentId == FallbackStoreObject.Id;
        }

        public void Handle(ProcessorTask<TMessage> task)
        {
            UpdateProperties(task);
            task.Action = FallbackObjectAction;
        }

        protected virtual void UpdateProperties(ProcessorTask<TMessage> task)
        {
        }

        /// <summary>
        /// Until set, this holds the default FilterAction value.
        /// </summary>
        public FilterAction FallbackObjectAction { get; set; }
    }
}
