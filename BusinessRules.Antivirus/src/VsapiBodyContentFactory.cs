/*
 * Content factory for the body part of VSAPI messages: it fills the base template and keeps the
 * body as HTML or plain text, turning any other MIME type into plain text.
 */
using Mailbox.Scanner;
using Enterprise.Notifications;

namespace BusinessRules.Antivirus
{
    public abstract class VsapiBodyContentFactory : VsapiMessageContentFactory, IVsapiMessageContentFactory
    {
        protected VsapiBodyContentFactory(string objectDeletedContentPlaceHolder)
            : base(objectDeletedContentPlaceHolder)
        {
        }

        public string CreateNewContent(IVsapiMessage message, IEntityValueProvider valueProvider)
        {
            string content = CreateContent(valueProvider);
            string mimeType = GetNewMimeType(message);
            if (mimeType == MimeTypeText)
                return content;

            // HTML bodies get the text inside a PRE block in a minimal HTML page, so its line
            // breaks and spacing survive; plain text is returned unchanged.
            return string.Format("<HTML><BODY><PRE>{0}</PRE></BODY></HTML>", content);
        }

        public void UpdateMessageProperties(IVsapiMessage message, IEntityValueProvider valueProvider)
        {
            message.MimeType = GetNewMimeType(message);
        }

        /// <summary>
        /// Only HTML and plain text are kept; for example, a body of any other MIME type becomes
        /// MimeTypeText.
        /// </summary>
        private string GetNewMimeType(IVsapiMessage message)
        {
            if (message.MimeType != MimeTypeHtml && message.MimeType != MimeTypeText)
                return MimeTypeText;
            return message.MimeType;
        }
    }
}
