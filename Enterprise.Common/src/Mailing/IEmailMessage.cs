/*
 * An email message with settable subject, body, sender and body type; the To, Cc and attachment
 * lists are get-only, so callers add to them rather than replace them.
 */
using System.Collections.Generic;

namespace Enterprise.Common.Mailing
{
    public interface IEmailMessage
    {
        string Subject { get; set; }

        string Body { get; set; }

        string Sender { get; set; }

        IList<string> ToRecipients { get; }

        IList<string> CcRecipients { get; }

        IList<IEmailAttachment> Attachments { get; }

        EmailMessageBodyType BodyType { get; set; }
    }
}
