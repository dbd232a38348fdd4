using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Enterprise.Common;
using Enterprise.Common.Threading;

namespace Enterprise.Logging.Aggregation
{
    /// <summary>
    /// Groups equal entries (by key) that come within a time window of the first one; when the
    /// window has passed, the group goes to the processor once, as the merge of its first entry and
    /// its count. Expired groups are handed on at the next Add and by a timer ticking once a window.
    /// Groups still open on Dispose are dropped, as the listener they would go to is closed first.
    /// </summary>
    [Concurrent]
    public sealed class TimeWindowEntriesGrouper<T> : IEntriesGrouper<T>
    {
        private readonly object _lock = new object();
        private readonly List<Group> _groups = new List<Group>();
        private readonly Action<T> _processor;
        private readonly Func<T, string> _keySelector;
        private readonly Func<T, int, T> _merge;
        private readonly TimeSpan _window;
        private readonly ICurrentTimeProvider _currentTimeProvider;
        private readonly Timer _timer;

        public TimeWindowEntriesGrouper(Action<T> processor, Func<T, string> keySelector, Func<T, int, T> merge, TimeSpan window, ICurrentTimeProvider currentTimeProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { processor, keySelector, merge, currentTimeProvider });
            Guard.CheckTrue(window > TimeSpan.Zero, "The window must be positive");

            _processor = processor;
            _keySelector = keySelector;
            _merge = merge;
            _window = window;
            _currentTimeProvider = currentTimeProvider;
            _timer = new Timer(_ => OnTimer(), null, window, window);
        }

        public void Add(T entry)
        {
            var key = _keySelector(entry);
            lock (_lock)
            {
                var now = _currentTimeProvider.GetCurrentUtcTime();
                ProcessExpired(now);
                var group = _groups.FirstOrDefault(candidate => candidate.Key == key);
                if (group == null)
                {
                    _groups.Add(new Group { Key = key, First = entry, Count = 1, Start = now });
                }
                else
                {
                    group.Count++;
                }
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
            lock (_lock)
                _groups.Clear();
        }

        private void OnTimer()
        {
            try
            {
                lock (_lock)
                    ProcessExpired(_currentTimeProvider.GetCurrentUtcTime());
            }
            catch (Exception exception) when (!ExceptionHandling.IsCritical(exception))
            {
                Trace.TraceError("Grouped entries were not written: {0}", exception);
            }
        }

        private void ProcessExpired(DateTime now)
        {
            foreach (var group in _groups.Where(group => now - group.Start >= _window).ToArray())
            {
                _groups.Remove(group);
                _processor(_merge(group.First, group.Count));
            }
        }

        private sealed class Group
        {
            public string Key;
            public T First;
            public int Count;
            public DateTime Start;
        }
    }
}
