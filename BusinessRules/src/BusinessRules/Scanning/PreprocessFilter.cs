/*
 * Pre-processing handler that claims a task when the subclass says the message must be skipped. It
 * then marks the task as not needing processing and runs an optional property hook.
 */
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public abstract class PreprocessFilter<TMessage> : IHandler<PreprocessFilterTask<TMessage>>
        where TMessage : IMessage, new()
    {
        public bool CanHandle(PreprocessFilterTask<TMessage> task)
        {
            return MustMessageBeSkipped(task.Message);
        }

        public void Handle(PreprocessFilterTask<TMessage> task)
        {
            // When this handler runs, further processing is cancelled for that message.
            task.IsProcessNeeded = false;
            UpdateProperties(task.Message);
        }

        protected abstract bool MustMessageBeSkipped(TMessage message);
        protected virtual void UpdateProperties(TMessage message) { }
    }
}
