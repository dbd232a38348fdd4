/*
 * Provider link built from a dictionary of name-to-getter pairs: each getter is registered over
 * the base provider and called again on every lookup.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common;

namespace Enterprise.Notifications.Providers
{
    /// <summary>
    /// The given values over a base provider.
    /// </summary>
    public sealed class CustomEntitiesProvider : EntityProviderBase
    {
        public CustomEntitiesProvider(IEntityValueProvider baseProvider, IDictionary<string, Func<string>> values)
            : base(baseProvider)
        {
            Guard.CheckNotNull(values, "values");
            foreach (var value in values)
            {
                // Names differing only in case collapse into one entry, and the later one in
                // enumeration order wins; an empty name fails the guard.
                RegisterGetProperty(value.Key, value.Value);
            }
        }
    }
}
