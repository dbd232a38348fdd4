using System;
using System.Collections.Generic;
using Enterprise.Common;

namespace Enterprise.Notifications.Providers
{
    /// <summary>
    /// A link of a chain of providers: the entities it registers come first, any other name is
    /// asked of the base provider. Names are compared ignoring case.
    /// </summary>
    public abstract class EntityProviderBase : IEntityValueProvider
    {
        private readonly IEntityValueProvider _baseProvider;
        private readonly IDictionary<string, Func<string>> _getters = new Dictionary<string, Func<string>>(StringComparer.OrdinalIgnoreCase);

        protected EntityProviderBase(IEntityValueProvider baseProvider)
        {
            _baseProvider = Guard.GetNotNull(baseProvider, "baseProvider");
        }

        public bool TryGetValue(string name, out string value)
        {
            Guard.CheckNotNull(name, "name");

            Func<string> getter;
            if (_getters.TryGetValue(name, out getter))
            {
                value = getter() ?? string.Empty;
                return true;
            }
            return _baseProvider.TryGetValue(name, out value);
        }

        /// <summary>
        /// The getter is called each time the value is asked for; a later registration of the same
        /// name replaces the earlier one.
        /// </summary>
        protected void RegisterGetProperty(string name, Func<string> getter)
        {
            Guard.CheckNotEmpty(name, "name");
            Guard.CheckNotNull(getter, "getter");
            _getters[name] = getter;
        }
    }
}
