/*
 * Writes exceptions that arrive through a DataEventArgs event handler to a component logger, at
 * one severity fixed when the object is built. The handler's shape, sender plus event args, lets
 * it be attached to an event that carries an exception.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace Enterprise.Logging
{
    public class ThreadExceptionLogger
    {
        private readonly IComponentLogger _logger;
        private readonly EventSeverity _eventSeverity;

        public ThreadExceptionLogger(IComponentLogger logger, EventSeverity eventSeverity)
        {
            _logger = logger.GetNotNull("logger");
            _eventSeverity = eventSeverity;
        }

        public void LogThreadException(object sender, DataEventArgs<Exception> args)
        {
            AdvancedGuard.CheckValuesNotNull(new { args });
            // The args object and its exception payload are both checked, so a missing exception
            // raises ArgumentException instead of writing an empty entry.
            Guard.CheckTrue<ArgumentException>(args.Data != null, () => new ArgumentException("args.Data must be specified"));

            // The exception's ToString text, which holds its type, message and stack trace, is the
            // logged message.
            _logger.Write(_eventSeverity, args.Data.ToString());
        }
    }
}
