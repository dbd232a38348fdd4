/*
 * Catch-all handler that accepts every task and leaves the decision to the subclass's Process,
 * copying the returned action and both out flags onto the task.
 */
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public abstract class Processor<TMessage> : IHandler<ProcessorTask<TMessage>>
        where TMessage : IMessage, new()
    {
        protected abstract FilterAction Process(TMessage message, System.Guid storeObjectId, out bool updateContent,
            out bool failed);

        public bool CanHandle(ProcessorTask<TMessage> task)
        {
            return true;
        }

        public void Handle(ProcessorTask<TMessage> task)
        {
            bool updateContent;
            bool failed;
            // The task's content id is passed as the store object id.
            task.Action = Process(task.Message, task.ContentId, out updateContent, out failed);
            task.UpdateContent = updateContent;
            task.Failed = failed;
        }
    }
}
