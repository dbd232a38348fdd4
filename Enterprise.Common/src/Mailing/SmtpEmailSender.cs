/*
 * Sends IEmailMessage objects and raw MIME either to an SMTP host or into a pickup directory,
 * choosing on each call by whether the server string is a rooted path. SendMessage copies the
 * message into a MailMessage and sends it through a client from CreateClient; SendMime only writes
 * files. The Begin methods run the synchronous ones on a task and return that task as the
 * IAsyncResult the End methods expect.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Enterprise.Common.Mailing
{
    /// <summary>
    /// Sends e-mail through System.Net.Mail. The server setting is a host name (optionally "host:port")
    /// or the path of a pickup folder, into which each message is written as an .eml file. A message
    /// without a sender goes out from the sender address setting.
    /// </summary>
    public sealed class SmtpEmailSender : IEmailSender
    {
        private readonly string _server;
        private readonly string _senderAddress;

        public SmtpEmailSender(string server, string senderAddress)
        {
            Guard.CheckNotEmpty(server, "server");
            Guard.CheckNotEmpty(senderAddress, "senderAddress");
            _server = server;
            _senderAddress = senderAddress;
        }

        /// <summary>
        /// A rooted path such as C:\Mail\Pickup is a pickup folder; a host name such as smtp or
        /// smtp:25 is not rooted, so it is treated as a server.
        /// </summary>
        private bool IsPickupFolder
        {
            get { return Path.IsPathRooted(_server); }
        }

        public void SendMessage(IEmailMessage message)
        {
            Guard.CheckNotNull(message, "message");
            // The message and the client are disposed once sending finishes; disposing the message
            // also disposes its attachment streams.
            using (var mail = new MailMessage { Subject = message.Subject, Body = message.Body, IsBodyHtml = message.BodyType == EmailMessageBodyType.Html })
            using (var client = CreateClient())
            {
                // A null or empty Sender falls back to the configured address; MailAddress throws
                // FormatException for a malformed address.
                mail.From = new MailAddress(string.IsNullOrEmpty(message.Sender) ? _senderAddress : message.Sender);
                foreach (var recipient in message.ToRecipients)
                {
                    mail.To.Add(recipient);
                }
                foreach (var recipient in message.CcRecipients)
                {
                    mail.CC.Add(recipient);
                }
                foreach (var attachment in message.Attachments)
                {
                    // Each attachment's content is read fully into memory before sending.
                    mail.Attachments.Add(new Attachment(new MemoryStream(attachment.GetContent()), attachment.Name));
                }
                client.Send(mail);
            }
        }

        public IAsyncResult BeginSendMessage(IEmailMessage message, AsyncCallback callback, object state)
        {
            return Begin(() => SendMessage(message), callback, state);
        }

        /// <summary>
        /// The cast fails for any IAsyncResult that is not a Task. GetResult rethrows the send's
        /// own exception rather than an AggregateException.
        /// </summary>
        public void EndSendMessage(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Raw MIME is handed on as it is, which only a pickup folder takes.
        /// </summary>
        public void SendMime(byte[] mimeContent)
        {
            Guard.CheckNotNull(mimeContent, "mimeContent");
            if (!IsPickupFolder)
            {
                throw new NotSupportedException("Raw MIME content can only be written to a pickup folder");
            }
            // A fresh GUID name for each message keeps concurrent writes from overwriting one
            // another.
            File.WriteAllBytes(Path.Combine(_server, Guid.NewGuid() + ".eml"), mimeContent);
        }

        public IAsyncResult BeginSendMime(byte[] mimeContent, AsyncCallback callback, object state)
        {
            return Begin(() => SendMime(mimeContent), callback, state);
        }

        public void EndSendMime(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).GetAwaiter().GetResult();
        }

        private SmtpClient CreateClient()
        {
            if (IsPickupFolder)
            {
                // Creates the folder if it is absent, so the first delivery does not fail; an
                // existing folder is left as it is.
                Directory.CreateDirectory(_server);
                return new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = _server };
            }
            // Example: smtp:2525 splits into host smtp and port 2525. With more than one colon
            // only the first two parts are used, and a non-numeric port throws FormatException
            // from int.Parse.
            var parts = _server.Split(':');
            return parts.Length > 1 ? new SmtpClient(parts[0], int.Parse(parts[1])) : new SmtpClient(_server);
        }

        private static IAsyncResult Begin(Action send, AsyncCallback callback, object state)
        {
            // The state passed to StartNew becomes the task's AsyncState, which is what the caller
            // reads through IAsyncResult.AsyncState.
            var task = Task.Factory.StartNew(_ => send(), state);
            if (callback != null)
            {
                // The callback receives the completed task itself, so it can pass it straight to
                // the matching End method.
                task.ContinueWith(completed => callback(completed));
            }
            return task;
        }
    }
}
