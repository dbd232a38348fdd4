/*
 * Applies an optional TraceFilter to a single-object trace event, and a null filter lets
 * everything through. The object is passed as the filter's data1 argument, with no message or
 * argument arrays.
 */
using System.Diagnostics;

namespace Enterprise.Logging.TraceListeners
{
    internal static class TraceFilterUtilities
    {
        public static bool ShouldTrace(TraceFilter traceFilter, TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            return traceFilter == null || traceFilter.ShouldTrace(eventCache, source, eventType, id, null, null, data, null);
        }
    }
}
