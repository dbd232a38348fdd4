using System;
using System.Threading;

namespace Enterprise.Common
{
    public static class ExceptionHandling
    {
        /// <summary>
        /// Exceptions after which the process should not go on.
        /// </summary>
        public static bool IsCritical(Exception exception)
        {
            return exception is OutOfMemoryException || exception is StackOverflowException
                || exception is ThreadAbortException || exception is AccessViolationException;
        }

        /// <summary>
        /// Runs the function; a non-critical exception gives the handler's value, a critical one goes on.
        /// </summary>
        public static T CriticalExceptionSafeHandle<T>(Func<T> function, Func<Exception, T> handler)
        {
            AdvancedGuard.CheckValuesNotNull(new { function, handler });

            try
            {
                return function();
            }
            catch (Exception exception) when (!IsCritical(exception))
            {
                return handler(exception);
            }
        }
    }
}
