/*
 * Loads an embedded XML resource of id-to-text pairs once, in the constructor, into a dictionary,
 * and answers GetString from that dictionary without touching the assembly again. The
 * parameterless constructor chains to the two-argument one with this assembly and the default
 * name, so all loading and checking happen in one place.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Enterprise.Common.Localizing
{
    /// <summary>
    /// Reads the strings of an embedded XML resource: <c>&lt;strings&gt;&lt;string id="..."&gt;text&lt;/string&gt;...</c>.
    /// By default, the Strings.xml of this assembly.
    /// </summary>
    public sealed class ResourceProvider : IResourceProvider
    {
        /// <summary>
        /// Must match the manifest resource name exactly, or the constructor fails with
        /// FileNotFoundException.
        /// </summary>
        private const string DefaultResourceName = "Enterprise.Common.Localizing.Strings.xml";
        private readonly IDictionary<string, string> _strings;

        public ResourceProvider() : this(typeof(ResourceProvider).Assembly, DefaultResourceName)
        {
        }

        public ResourceProvider(Assembly assembly, string resourceName)
        {
            AdvancedGuard.CheckValuesNotNull(new { assembly, resourceName });

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                // GetManifestResourceStream returns null for an unknown name; this turns that into
                // a FileNotFoundException that names the resource.
                Guard.CheckNotNull(stream, () => new FileNotFoundException("No embedded resource " + resourceName, resourceName));
                // ToDictionary throws if two string elements share an id or one lacks the id
                // attribute, so a malformed resource fails at construction rather than at lookup.
                // Value joins all text inside the element.
                _strings = XDocument.Load(stream).Root.Elements("string")
                    .ToDictionary(element => (string)element.Attribute("id"), element => element.Value);
            }
        }

        public string GetString(string id)
        {
            Guard.CheckNotEmpty(id, "id");

            string text;
            // A missing id throws instead of falling back to null or the id itself.
            if (!_strings.TryGetValue(id, out text))
            {
                throw new KeyNotFoundException("No resource string " + id);
            }
            return text;
        }
    }
}
