using System;

namespace Enterprise.Common.Patterns
{
    /// <summary>
    /// Handle checks CanHandle first, then hands the item to GuardedHandle.
    /// </summary>
    public abstract class HandlerBase<TItem, TResult> : IHandler<TItem, TResult>
    {
        public abstract bool CanHandle(TItem item);

        public TResult Handle(TItem item)
        {
            if (!CanHandle(item))
            {
                throw new NotSupportedException(GetType().Name + " cannot handle " + item);
            }
            return GuardedHandle(item);
        }

        protected abstract TResult GuardedHandle(TItem item);
    }
}
