/*
 * Wraps another container and forwards registration, resolution, the completion event and disposal
 * to it. At registration completion it first reads an optional overrides file from the
 * application's base directory and registers each listed implementation as the provider of its
 * service. Only then does it complete the inner container.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace Enterprise.LiteContainer
{
    /// <summary>
    /// When registration completes, replaces providers as an XML file beside the program says:
    /// <c>&lt;overrides&gt;&lt;override service="type name" implementation="type name"/&gt;&lt;/overrides&gt;</c>;
    /// the implementation is made with its parameterless constructor.
    /// </summary>
    public sealed class XmlOverridableLiteContainer : ILiteContainer
    {
        public const string OverridesFileName = "LiteContainer.overrides.xml";
        private readonly ILiteContainer _container;
        private readonly IComponentLogger _logger;

        public XmlOverridableLiteContainer(ILiteContainer container, IComponentLogger logger)
        {
            AdvancedGuard.CheckValuesNotNull(new { container, logger });

            _container = container;
            _logger = logger;
        }

        public event Action ProvidersRegistrationCompleted
        {
            add { _container.ProvidersRegistrationCompleted += value; }
            remove { _container.ProvidersRegistrationCompleted -= value; }
        }

        public void RegisterProvider(Type serviceType, Func<ILiteContainer, object> provider)
        {
            _container.RegisterProvider(serviceType, provider);
        }

        public object Resolve(Type serviceType)
        {
            return _container.Resolve(serviceType);
        }

        public void OnProvidersRegistrationIsComplete()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, OverridesFileName);
            if (File.Exists(path))
            {
                // Overrides go in before the inner container completes, because after that it
                // refuses registrations. Eager objects made on its completion event therefore
                // already use the overridden providers. A service listed twice keeps its later
                // entry.
                foreach (var element in XDocument.Load(path).Root.Elements("override"))
                {
                    // Unknown type names throw, so an exception leaves the inner container
                    // uncompleted.
                    var implementation = Type.GetType((string)element.Attribute("implementation"), true);
                    // The provider ignores its container argument; the implementation needs a
                    // public parameterless constructor and is made on first resolve.
                    _container.RegisterProvider(Type.GetType((string)element.Attribute("service"), true),
                        container => Activator.CreateInstance(implementation));
                    _logger.WriteInformation("The container provider of " + element.Attribute("service").Value +
                                             " is overridden by " + implementation);
                }
            }
            _container.OnProvidersRegistrationIsComplete();
        }

        public void Dispose()
        {
            _container.Dispose();
        }
    }
}
