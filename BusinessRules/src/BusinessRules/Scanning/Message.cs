/*
 * Mutable message model whose only logic is the sent-representing address falling back to From and
 * a ToString that shows only the subject.
 */
using System;
using InterceptorContext;
using Enterprise.Common;

namespace BusinessRules.Scanning
{
    public class Message : IMessage
    {
        private string _sentRepresentingEmailAddress;

        public string Subject { get; set; }
        public string From { get; set; }

        public string SentRepresentingEmailAddress
        {
            get { return _sentRepresentingEmailAddress ?? From; }
            set { _sentRepresentingEmailAddress = value; }
        }

        public string To { get; set; }
        public string Cc { get; set; }
        public string AllRecipientEmailAddresses { get; set; }
        public long Size { get; set; }
        public string ServerName { get; set; }
        public DateTime? SubmitTime { get; set; }
        public DateTime? DeliveryTime { get; set; }

        public override string ToString()
        {
            // A null Subject yields "Message Subject: ".
            return "Message Subject: " + Subject;
        }
    }
}
