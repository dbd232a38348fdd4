/*
 * Mails each accepted trace entry as a message of its own to the ToRecipients list. TraceData
 * checks the filter, formats the body into a text buffer, captures and discards that buffer,
 * builds the message with a subject from the subject formatter, and starts an asynchronous send
 * whose callback completes it. Any exception raised along this path is written as a warning to the
 * component logger and does not reach the caller. Write and WriteLine are not supported, so only
 * data traced through TraceData is sent.
 */
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Logging;
using Enterprise.Common.Mailing;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    public sealed class EmailTraceListener : TraceListener
    {
        /// <summary>
        /// Buffer for the body text; created on demand and discarded after each entry, so between
        /// calls it is normally null.
        /// </summary>
        private StringWriter _writer;
        private readonly IEmailSender _emailSender;
        private readonly IComponentLogger _logger;
        /// <summary>
        /// Either formatter may be null, in which case the payload's ToString text is used instead.
        /// </summary>
        private readonly ILogFormatter _subjectFormatter;
        private readonly ILogFormatter _bodyFormatter;
        private IEnumerable<string> _toRecipients;

        public EmailTraceListener(IEmailSender emailSender, IComponentLogger logger, ILogFormatter subjectFormatter, ILogFormatter bodyFormatter)
        {
            // Only the sender and logger are required; the two formatters are optional.
            AdvancedGuard.CheckValuesNotNull(new { emailSender, logger });

            _emailSender = emailSender;
            _logger = logger;
            _subjectFormatter = subjectFormatter;
            _bodyFormatter = bodyFormatter;
        }

        public EmailTraceListener(IEmailSender emailSender, IComponentLogger logger)
            : this(emailSender, logger, null, null)
        {
        }

        public IEnumerable<string> ToRecipients
        {
            get { return _toRecipients; }
            set
            {
                value.CheckNotNull("ToRecipients");
                // Copied into a read-only list, so later changes to the caller's collection do not
                // alter the recipients.
                _toRecipients = new List<string>(value).AsReadOnly();
            }
        }

        public override void Write(string message)
        {
            throw new NotSupportedException();
        }

        public override void WriteLine(string message)
        {
            throw new NotSupportedException();
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            try
            {
                // With no filter every entry is mailed; the filter receives the data as its single
                // payload, with no message or arguments.
                if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, null, null, data, null))
                {
                    TryCreateWriter();
                    _writer.WriteLine(GetFormattedText(_bodyFormatter, data));
                    // The body text is taken out before the buffer is disposed.
                    var body = _writer.GetStringBuilder().ToString();

                    // The buffer is disposed and cleared before the mail is built, so every body
                    // holds a single entry, even after building an earlier mail failed.
                    _writer.Dispose();
                    _writer = null;

                    var emailMessage = new EmailMessage();
                    emailMessage.ToRecipients.AddRange(ToRecipients);
                    emailMessage.Subject = GetFormattedText(_subjectFormatter, data);
                    emailMessage.Body = body;

                    // The send is only started here; the callback calls EndSendMessage to finish
                    // it, and no state object is passed.
                    _emailSender.BeginSendMessage(emailMessage, asyncResult => _emailSender.EndSendMessage(asyncResult), null);
                }
            }
            catch (Exception x)
            {
                // Failures are logged as warnings instead of being rethrown, so a mail problem
                // does not interrupt the caller's logging.
                _logger.Write(EventSeverity.Warning, x.ToString());
            }
        }

        public override void Flush()
        {
            if (_writer != null)
            {
                _writer.Flush();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && _writer != null)
            {
                _writer.Dispose();
            }
        }

        private void TryCreateWriter()
        {
            // Reuses a buffer left over from an earlier call, otherwise starts a new one.
            if (_writer == null)
            {
                _writer = new StringWriter();
            }
        }

        private static string GetFormattedText(ILogFormatter formatter, object data)
        {
            // A payload that is not a LogEntry, or a missing formatter, falls back to ToString; a
            // null payload throws here, and TraceData's handler logs it.
            var logEntry = data as LogEntry;
            if (logEntry != null && formatter != null)
            {
                return formatter.Format(logEntry);
            }

            return data.ToString();
        }
    }
}
