/*
 * Configures TimeWindowEntriesGrouper for log entries. Every grouper it creates shares the window
 * and the clock, keys entries by severity, event id, categories and message, and turns a finished
 * group into one entry.
 */
using System;
using System.Linq;
using Enterprise.Common;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Enterprise.Logging.Aggregation
{
    /// <summary>
    /// Groups log entries with the same severity, event id, categories and message within the window;
    /// a repeated entry goes on with its count appended to the message.
    /// </summary>
    public sealed class LogEntriesGrouperFactory : IEntriesGrouperFactory<LogEntry>
    {
        private readonly TimeSpan _window;
        private readonly ICurrentTimeProvider _currentTimeProvider;

        public LogEntriesGrouperFactory(TimeSpan window, ICurrentTimeProvider currentTimeProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { currentTimeProvider });

            _window = window;
            _currentTimeProvider = currentTimeProvider;
        }

        public IEntriesGrouper<LogEntry> CreateEntriesGrouper(Action<LogEntry> processor)
        {
            return new TimeWindowEntriesGrouper<LogEntry>(processor, GetKey, Merge, _window, _currentTimeProvider);
        }

        private static string GetKey(LogEntry entry)
        {
            // Parts are joined by newlines and categories by commas, so Error, 100, [Audit, Db],
            // "Timeout" gives "Error\n100\nAudit,Db\nTimeout"; entries that differ only in title,
            // priority or timestamp share a key.
            return string.Join("\n", new object[] { entry.Severity, entry.EventId, string.Join(",", entry.Categories), entry.Message });
        }

        private static LogEntry Merge(LogEntry first, int count)
        {
            if (count == 1)
            {
                return first;
            }

            // The other fields come from the first entry, so three "Timeout" entries become
            // "Timeout (occurred 3 times)" with the first entry's timestamp; the categories are
            // copied into a new list.
            return new LogEntry
                {
                    Message = string.Format("{0} (occurred {1} times)", first.Message, count),
                    Categories = first.Categories.ToList(),
                    Priority = first.Priority,
                    EventId = first.EventId,
                    Severity = first.Severity,
                    Title = first.Title,
                    TimeStamp = first.TimeStamp,
                    ExtendedProperties = first.ExtendedProperties
                };
        }
    }
}
