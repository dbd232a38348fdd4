/*
 * Serves "embedded" locations to Spring. The name left after the prefix is stripped is read as a
 * file, relative to the current directory, when one exists there; otherwise it is read as a
 * manifest resource of the first assembly that has it. RegisterAsDefaultProtocol stores a context
 * in a static field shared by every instance. After that, FindAssembly, which both Exists and
 * InputStream call, searches that context's assembly before the others. Until it is called, only
 * the loaded assemblies are searched.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Spring.Context;
using Spring.Core.IO;

namespace Enterprise.Common.Spring
{
    /// <summary>
    /// The resource of the "embedded" protocol: a file when one exists at the location, else the
    /// embedded resource of that name, looked up in the default context's assembly first and then
    /// in every loaded assembly.
    /// </summary>
    public sealed class SpringEmbeddedOrFileResourceProvider : IResource
    {
        public const string Protocol = "embedded";

        /// <summary>
        /// Volatile, so a context set on one thread is seen by lookups on other threads;
        /// FindAssembly reads it once into a local so that one search uses one value.
        /// </summary>
        private static volatile IApplicationContext _defaultContext;

        private readonly string _name;

        public SpringEmbeddedOrFileResourceProvider(string location)
        {
            Guard.CheckNotEmpty(location, "location");
            var prefix = Protocol + "://";
            _name = location.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? location.Substring(prefix.Length) : location;
        }

        public static void Register()
        {
            ResourceHandlerRegistry.RegisterResourceHandler(Protocol, typeof(SpringEmbeddedOrFileResourceProvider));
        }

        public static void RegisterAsDefaultProtocol(IApplicationContext context)
        {
            Guard.CheckNotNull(context, "context");
            _defaultContext = context;
            ResourceHandlerRegistry.DefaultProtocol = Protocol;
        }

        public bool Exists
        {
            get { return File.Exists(_name) || FindAssembly() != null; }
        }

        public Stream InputStream
        {
            get
            {
                if (File.Exists(_name))
                {
                    return File.OpenRead(_name);
                }
                var assembly = FindAssembly();
                if (assembly == null)
                {
                    throw new FileNotFoundException("Neither a file nor an embedded resource is named " + _name, _name);
                }
                // Files win over resources, so a file with the same name on disk hides the
                // embedded copy.
                return assembly.GetManifestResourceStream(_name);
            }
        }

        public string Description
        {
            get { return Protocol + "://" + _name; }
        }

        private Assembly FindAssembly()
        {
            var context = _defaultContext;
            // Dynamic assemblies are left out, because asking them for manifest resource
            // information is not supported.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !assembly.IsDynamic);
            if (context != null)
            {
                // The context's assembly is put first, so when several assemblies embed the same
                // name its resource is the one used; it may appear again later in the sequence,
                // which only repeats a check.
                assemblies = new[] { context.GetType().Assembly }.Concat(assemblies);
            }
            return assemblies.FirstOrDefault(assembly => assembly.GetManifestResourceInfo(_name) != null);
        }
    }
}
