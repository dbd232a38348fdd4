namespace Enterprise.Notifications.Transformation
{
    public interface ITemplateTransformator
    {
        /// <summary>
        /// The template with its entity placeholders replaced by the provider's values.
        /// </summary>
        string Transform(string template, IEntityValueProvider valueProvider);
    }
}
