/*
 * Supplies the base content replacer with three collaborators fixed at construction: a factory of
 * value providers for the message, and separate content factories for the body and for
 * attachments. Each protected getter returns the stored instance, so the base works with exactly
 * what the caller wired in.
 */
using BusinessRules.Antivirus.Notification;
using Enterprise.Common;

namespace BusinessRules.Antivirus.OnScanActions
{
    /// <summary>
    /// The content replacer of the mailbox start, over the value provider factory and the body and
    /// attachment content factories it is given.
    /// </summary>
    public sealed class MailboxContentReplacer : VsapiMessageContentReplacer
    {
        private readonly IAntivirusMessageEntityValueProviderFactory<VsapiMessage> _valueProviderFactory;
        private readonly IVsapiMessageContentFactory _bodyContentFactory;
        private readonly IVsapiMessageContentFactory _attachmentContentFactory;

        public MailboxContentReplacer(IAntivirusMessageEntityValueProviderFactory<VsapiMessage> valueProviderFactory,
            IVsapiMessageContentFactory bodyContentFactory, IVsapiMessageContentFactory attachmentContentFactory)
        {
            // All three arguments are checked in one call. The anonymous object's property names
            // are the parameter names, so the check sees each value under its argument's name.
            AdvancedGuard.CheckValuesNotNull(new { valueProviderFactory, bodyContentFactory, attachmentContentFactory });

            _valueProviderFactory = valueProviderFactory;
            _bodyContentFactory = bodyContentFactory;
            _attachmentContentFactory = attachmentContentFactory;
        }

        protected override IAntivirusMessageEntityValueProviderFactory<VsapiMessage> GetValueProviderFactory()
        {
            return _valueProviderFactory;
        }

        /// <summary>
        /// The body and attachment factories share one interface type, so the constructor's
        /// argument order alone decides which factory serves which part of the message.
        /// </summary>
        protected override IVsapiMessageContentFactory GetBodyContentFactory()
        {
            return _bodyContentFactory;
        }

        protected override IVsapiMessageContentFactory GetAttachmentContentFactory()
        {
            return _attachmentContentFactory;
        }
    }
}
