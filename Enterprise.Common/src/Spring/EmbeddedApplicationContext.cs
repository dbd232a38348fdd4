using System;
using Spring.Context;
using Spring.Context.Support;
using Enterprise.Common.Spring;

namespace Enterprise.Common.Spring
{
    /// <summary>
    ///   An application context that loads its configuration from embedded file resourced by default.
    /// </summary>
    public class EmbeddedApplicationContext : XmlApplicationContext
    {

        /// <summary>
        /// Runs once per AppDomain, before the first instance, so both resource handlers exist
        /// before any configuration location is resolved.
        /// </summary>
        static EmbeddedApplicationContext()
        {
            SpringEmbeddedOrFileResourceProvider.Register();                        // Register globally for known protocol embedded
            DirectorySpecificFileSystemResource.Register();                         // Register specific file based resource for the client
        }

        /// <summary>
        ///   Creates an instance of an EmbeddedApplicationContext
        /// </summary>
        /// <param name="parentApplicationContext">Parent ApplicationContext</param>
        /// <param name="containerPath">Filepath for application context File as embedded resource or as file system resource</param>
        public EmbeddedApplicationContext(IApplicationContext parentApplicationContext, string containerPath)
            : this(true, containerPath, false, parentApplicationContext, new[] { containerPath })
        {

        }

        /// <summary>
        ///   Creates an instance of an EmbeddedApplicationContext
        /// </summary>
        /// <param name="containerPath">Filepath for application context File as embedded resource or as file system resource</param>
        public EmbeddedApplicationContext(string containerPath)
            : this(true, containerPath, false, null, new[] { containerPath })
        {

        }

        /// <summary>
        /// Creates an instance of an EmbeddedApplicationContext
        /// </summary>
        public EmbeddedApplicationContext(bool refresh, string name, bool caseSensitive, IApplicationContext parentContext, params String[] configurationLocations)
            : base(false, name, caseSensitive, parentContext, configurationLocations)
        {
            // The base constructor is passed false for refresh so that nothing is loaded until
            // this context is the default provider; loading earlier would resolve locations
            // without it.
            SpringEmbeddedOrFileResourceProvider.RegisterAsDefaultProtocol(this);   // Register as default-provider for the actual embedded-file resource

            // When refresh is false, the definitions stay unloaded until the caller calls Refresh
            // itself.
            if (refresh)
                Refresh();
        }

    }

}
