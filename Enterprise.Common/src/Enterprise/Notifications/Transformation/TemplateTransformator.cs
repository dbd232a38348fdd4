using System.Text.RegularExpressions;
using Enterprise.Common;

namespace Enterprise.Notifications.Transformation
{
    /// <summary>
    /// Replaces each placeholder %NAME% (letters, digits, '_') with the value of the entity NAME; a
    /// placeholder of an entity the provider does not know is left as it is.
    /// </summary>
    public sealed class TemplateTransformator : ITemplateTransformator
    {
        private static readonly Regex Placeholder = new Regex("%([A-Za-z0-9_]+)%", RegexOptions.CultureInvariant);

        public string Transform(string template, IEntityValueProvider valueProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { template, valueProvider });

            return Placeholder.Replace(template, match =>
            {
                string value;
                return valueProvider.TryGetValue(match.Groups[1].Value, out value) ? value : match.Value;
            });
        }
    }
}
