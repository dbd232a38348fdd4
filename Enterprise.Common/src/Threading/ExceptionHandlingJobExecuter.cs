/*
 * Decorates another IJobExecuter. Each added job is wrapped so that its exception goes to the
 * strategy before the inner executer sees it, and it is swallowed unless the strategy asks for a
 * rethrow. Dispose passes through to the inner executer, so disposing this one disposes it.
 */
using System;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// Runs jobs on the inner executer; a job's exception goes to the strategy, which decides
    /// whether it is rethrown.
    /// </summary>
    [Concurrent]
    public sealed class ExceptionHandlingJobExecuter : IJobExecuter
    {
        private readonly IJobExecuter _executer;
        private readonly IJobExceptionHandlingStrategy _strategy;

        public ExceptionHandlingJobExecuter(IJobExecuter executer, IJobExceptionHandlingStrategy strategy)
        {
            AdvancedGuard.CheckValuesNotNull(new { executer, strategy });

            _executer = executer;
            _strategy = strategy;
        }

        public void Add(Job job)
        {
            job.CheckNotNull("job");

            _executer.Add(() =>
                {
                    try
                    {
                        job();
                    }
                    catch (Exception exception)
                    {
                        _strategy.NotifyOnException(exception);
                        if (_strategy.ShouldRethrow(exception))
                        {
                            // A bare throw keeps the original stack trace for the inner executer.
                            throw;
                        }
                    }
                });
        }

        public void Dispose()
        {
            _executer.Dispose();
        }
    }
}
