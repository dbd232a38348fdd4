/*
 * Pre-processing filter that, when it handles a task, also writes a statistics record built from
 * the message to a data sink supplied by the subclass.
 */
using Enterprise.Common;
using Enterprise.Statistics;
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public abstract class StatisticsAwareFilter<TMessage, TStatisticsSchema> : PreprocessFilter<TMessage>,
                                                                               IHandler<PreprocessFilterTask<TMessage>>
        where TMessage : IMessage, new()
    {
        /// <summary>
        /// The class lists IHandler again, so this explicit implementation replaces
        /// PreprocessFilter.Handle for calls made through the interface. A call through a
        /// PreprocessFilter reference still runs the base version, which writes no statistics.
        /// </summary>
        void IHandler<PreprocessFilterTask<TMessage>>.Handle(PreprocessFilterTask<TMessage> task)
        {
            AdvancedGuard.CheckValuesNotNull(new {task});

            task.IsProcessNeeded = false;
            UpdateProperties(task.Message);
            // Statistics are written after UpdateProperties, so the schema sees the updated
            // message.
            WriteStatistics(task.Message);
        }

        private void WriteStatistics(TMessage message)
        {
            GetStatisticsDataSink().PutData(GetStatisticsSchema(message));
        }

        protected abstract IComponentDataSink GetStatisticsDataSink();
        protected abstract TStatisticsSchema GetStatisticsSchema(TMessage message);
    }
}
