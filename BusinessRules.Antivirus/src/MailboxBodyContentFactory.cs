using Enterprise.Common;
using Enterprise.Notifications.Transformation;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// The body content factory of the mailbox start, over the template transformator it is given.
    /// </summary>
    public sealed class MailboxBodyContentFactory : VsapiBodyContentFactory
    {
        private readonly ITemplateTransformator _templateTransformator;

        public MailboxBodyContentFactory(string objectDeletedContentPlaceHolder, ITemplateTransformator templateTransformator)
            : base(objectDeletedContentPlaceHolder)
        {
            _templateTransformator = Guard.GetNotNull(templateTransformator, "templateTransformator");
        }

        protected override ITemplateTransformator GetTemplateTransformator()
        {
            return _templateTransformator;
        }
    }
}
