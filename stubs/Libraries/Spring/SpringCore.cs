// Stand-in for Spring.NET (Spring.Core): the application context with the constructor the project calls
// and Refresh, and the registry of resource handlers by protocol. Not the real library, which no
// registry serves here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Spring.Core.IO
{
    public interface IResource
    {
        bool Exists { get; }

        Stream InputStream { get; }

        string Description { get; }
    }

    /// <summary>
    /// Maps a protocol ("name://") to a resource type built from the location's text; a location
    /// without a protocol goes to the default protocol.
    /// </summary>
    public static class ResourceHandlerRegistry
    {
        private static readonly Dictionary<string, Type> Handlers = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public static string DefaultProtocol { get; set; }

        public static void RegisterResourceHandler(string protocol, Type handlerType)
        {
            if (!typeof(IResource).IsAssignableFrom(handlerType))
            {
                throw new ArgumentException(handlerType + " is not an IResource", "handlerType");
            }
            lock (Handlers)
                Handlers[protocol] = handlerType;
        }

        public static bool IsHandlerRegistered(string protocol)
        {
            lock (Handlers)
                return Handlers.ContainsKey(protocol);
        }

        public static IResource GetResource(string location)
        {
            var separator = location.IndexOf("://", StringComparison.Ordinal);
            var protocol = separator > 0 ? location.Substring(0, separator) : DefaultProtocol;
            Type handlerType;
            lock (Handlers)
                if (protocol == null || !Handlers.TryGetValue(protocol, out handlerType))
                {
                    throw new ArgumentException("No resource handler is registered for the location " + location);
                }
            return (IResource)Activator.CreateInstance(handlerType, location);
        }
    }
}

namespace Spring.Context
{
    public interface IApplicationContext
    {
        string Name { get; }

        IApplicationContext ParentContext { get; }
    }

    public class ApplicationContextException : Exception
    {
        public ApplicationContextException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

namespace Spring.Context.Support
{
    using Spring.Context;
    using Spring.Core.IO;

    /// <summary>
    /// Reads each configuration location as XML through the handler of its protocol.
    /// </summary>
    public class XmlApplicationContext : IApplicationContext
    {
        private readonly string[] _configurationLocations;

        /// <summary>
        /// caseSensitive is ignored here; in Spring.NET it decides whether object names are matched
        /// with regard to case.
        /// </summary>
        public XmlApplicationContext(bool refresh, string name, bool caseSensitive, IApplicationContext parentContext, params string[] configurationLocations)
        {
            Name = name;
            ParentContext = parentContext;
            _configurationLocations = configurationLocations ?? new string[0];
            if (refresh)
            {
                Refresh();
            }
        }

        public string Name { get; private set; }

        public IApplicationContext ParentContext { get; private set; }

        public IList<XmlDocument> Configurations { get; private set; }

        /// <summary>
        /// Refresh here only loads each location into an XmlDocument and keeps the results in
        /// Configurations, which Spring.NET's context does not offer. Spring.NET's Refresh parses
        /// the object definitions and creates the singleton objects they describe. Nothing here
        /// reads object definitions.
        /// </summary>
        public void Refresh()
        {
            var configurations = new List<XmlDocument>();
            foreach (var location in _configurationLocations)
            {
                var resource = ResourceHandlerRegistry.GetResource(location);
                if (!resource.Exists)
                {
                    throw new ApplicationContextException("The configuration location " + resource.Description + " does not exist");
                }
                var document = new XmlDocument();
                try
                {
                    using (var stream = resource.InputStream)
                        document.Load(stream);
                }
                catch (XmlException exception)
                {
                    throw new ApplicationContextException("The configuration location " + resource.Description + " is not XML", exception);
                }
                configurations.Add(document);
            }
            Configurations = configurations;
        }
    }
}
