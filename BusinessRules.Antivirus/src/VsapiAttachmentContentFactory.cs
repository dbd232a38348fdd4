/*
 * Content factory for attachment parts of VSAPI messages. The notice text comes from the base
 * class template, and the part becomes a file of the configured MIME type whose file name and
 * display name come from a second template.
 */
using Enterprise.Common;
using Mailbox.Scanner;
using Enterprise.Notifications;

namespace BusinessRules.Antivirus
{
    public abstract class VsapiAttachmentContentFactory : VsapiMessageContentFactory, IVsapiMessageContentFactory
    {
        protected VsapiAttachmentContentFactory(string objectDeletedContentPlaceHolder,
                                                string attachmentMimeType, string objectDeletedNamePlaceHolder)
            : base(objectDeletedContentPlaceHolder)
        {
            // Both values must be non-empty, because they become the attachment's MIME type and
            // its name template.
            Guard.CheckNotEmpty(attachmentMimeType, "attachmentMimeType");
            Guard.CheckNotEmpty(objectDeletedNamePlaceHolder, "objectDeletedNamePlaceHolder");

            AttachmentMimeType = attachmentMimeType;
            ObjectDeletedNamePlaceHolder = objectDeletedNamePlaceHolder;
        }

        public string CreateNewContent(IVsapiMessage message, IEntityValueProvider valueProvider)
        {
            AdvancedGuard.CheckValuesNotNull(valueProvider);
            return CreateContent(valueProvider);
        }

        public void UpdateMessageProperties(IVsapiMessage message, IEntityValueProvider valueProvider)
        {
            AdvancedGuard.CheckValuesNotNull(message, valueProvider);
            message.MimeType = AttachmentMimeType;
            // One transformed value serves as both FileName and DisplayName, so the two always
            // match.
            string transformedTemplate = TransformTemplate(ObjectDeletedNamePlaceHolder, valueProvider);
            message.FileName = transformedTemplate;
            message.DisplayName = transformedTemplate;
        }

        public string AttachmentMimeType { get; private set; }

        public string ObjectDeletedNamePlaceHolder { get; private set; }
    }
}
