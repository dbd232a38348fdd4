/*
 * Dispatches a target to the first handler in a sequence that accepts it, and returns the same
 * target.
 */
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;

namespace BusinessRules.Scanning
{
    public static class HandlerExtensions
    {
        public static T Process<T>(this IEnumerable<IHandler<T>> handlers, T target)
        {
            Guard.CheckNotNull(handlers, "handlers");
            // Only the first accepting handler runs, so order decides; if none accepts, First
            // throws InvalidOperationException. Processor accepts every task, so one placed early
            // hides the handlers after it.
            handlers.First(handler => handler.CanHandle(target)).Handle(target);
            return target;
        }
    }
}
