/*
 * Ties the base attachment content factory to one template transformator chosen by the caller. The
 * two placeholders and the MIME type go straight to the base constructor. The transformator is
 * stored here and handed back whenever the base asks for it.
 */
using Enterprise.Common;
using Enterprise.Notifications.Transformation;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// The attachment content factory of the mailbox start, over the template transformator it is
    /// given.
    /// </summary>
    public sealed class MailboxAttachmentContentFactory : VsapiAttachmentContentFactory
    {
        private readonly ITemplateTransformator _templateTransformator;

        public MailboxAttachmentContentFactory(string objectDeletedContentPlaceHolder, string attachmentMimeType,
            string objectDeletedNamePlaceHolder, ITemplateTransformator templateTransformator)
            : base(objectDeletedContentPlaceHolder, attachmentMimeType, objectDeletedNamePlaceHolder)
        {
            _templateTransformator = Guard.GetNotNull(templateTransformator, "templateTransformator");
        }

        /// <summary>
        /// Returns the same stored instance on every call and never creates a new one.
        /// </summary>
        protected override ITemplateTransformator GetTemplateTransformator()
        {
            return _templateTransformator;
        }
    }
}
