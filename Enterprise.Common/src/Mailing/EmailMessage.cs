/*
 * Holds a mutable e-mail to hand to a sender. The text fields are settable, while the recipient
 * and attachment lists are created once and exposed for adding in place, so they are never null.
 */
using System.Collections.Generic;

namespace Enterprise.Common.Mailing
{
    public class EmailMessage : IEmailMessage
    {
        private readonly List<string> _toRecipients = new List<string>();
        private readonly List<string> _ccRecipients = new List<string>();
        private readonly List<IEmailAttachment> _attachments = new List<IEmailAttachment>();

        public string Subject { get; set; }

        public string Body { get; set; }

        public string Sender { get; set; }

        public IList<string> ToRecipients
        {
            get { return _toRecipients; }
        }

        public IList<string> CcRecipients
        {
            get { return _ccRecipients; }
        }

        public IList<IEmailAttachment> Attachments
        {
            get { return _attachments; }
        }

        /// <summary>
        /// Defaults to Text, the enum's first member, unless set.
        /// </summary>
        public EmailMessageBodyType BodyType { get; set; }
    }
}
