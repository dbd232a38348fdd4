/*
 * Base for notification content builders that run text templates through a transformator chosen by
 * the derived class. CreateContent transforms the object-deleted template given to the
 * constructor. TransformTemplate applies any template with the supplied value provider.
 */
using Enterprise.Common;
using Enterprise.Notifications;
using Enterprise.Notifications.Transformation;

namespace BusinessRules.Antivirus
{
    public abstract class VsapiMessageContentFactory
    {
        #region Fields
        private readonly string _objectDeletedContentPlaceHolder;
        #endregion

        #region Constructor
        protected VsapiMessageContentFactory(string objectDeletedContentPlaceHolder)
        {
            // A null or empty template is rejected here, so CreateContent always has a template to
            // transform.
            Guard.CheckNotEmpty(objectDeletedContentPlaceHolder, "objectDeletedContentPlaceHolder");

            _objectDeletedContentPlaceHolder = objectDeletedContentPlaceHolder;
        }

        protected readonly string MimeTypeHtml = "text/html";
        protected readonly string MimeTypeText = "text/plain";

        /// <summary>
        /// Called on every TransformTemplate, so a derived class may return a different instance
        /// each time.
        /// </summary>
        protected abstract ITemplateTransformator GetTemplateTransformator();

        #endregion

        #region Method CreateContent
        protected string CreateContent(IEntityValueProvider valueProvider)
        {
            return TransformTemplate(_objectDeletedContentPlaceHolder, valueProvider);
        }
        #endregion

        protected string TransformTemplate(string template, IEntityValueProvider valueProvider)
        {
            // A null transformator throws ContractViolationException instead of a null reference
            // error.
            return Guard.GetNotNull(GetTemplateTransformator(), () => new ContractViolationException("GetTemplateTransformator() return null")).Transform(template, valueProvider);
        }
    }
}
