/*
 * Flat record of one processed message for the scanning logs. The constructor copies sender, size,
 * subject, submit time and recipients from the message, and the caller sets the remaining
 * properties.
 */
using System;
using Enterprise.Common;

namespace BusinessRules.Scanning.Logging
{
    public class ScanningLoggerMessage
    {
        public ScanningLoggerMessage(InterceptorContext.IMessage message)
        {
            From = message.From;
            Size = message.Size;
            Subject = message.Subject;
            SubmitTime = message.SubmitTime;
            // To is copied from AllRecipientEmailAddresses, not from the message's To property.
            To = message.AllRecipientEmailAddresses;
        }

        public DateTime ProcessingLocalTime { get; set; }
        public DateTime? SubmitTime { get; set; }
        public string HandlerName { get; set; }
        public string Subject { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public ScanningObjectType Type { get; set; }
        public string FileName { get; set; }
        public long Size { get; set; }
        public DateTime? BaseIssueDate { get; set; }
        public TimeSpan ScanningTime { get; set; }
        public string Verdict { get; set; }
        public string ActionPerformed { get; set; }
    }
}
