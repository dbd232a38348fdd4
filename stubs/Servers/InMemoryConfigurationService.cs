// Stand-in for the product's configuration service: it keeps every settings subset in memory.
// A subset that was never saved is made on first load as an object of the subset interface whose
// properties read what Set or the interface's setters stored (the type's default otherwise).
// Save stores a subset and raises the subset-updated events of its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Configuration.UpdateNotifications;

namespace Stubs.Servers
{
    public sealed class InMemoryConfigurationService : IConfigurationManager, ISubsetUpdatedEventSource
    {
        private readonly Dictionary<Type, object> _subsets = new Dictionary<Type, object>();
        private readonly Dictionary<Type, List<Action>> _handlers = new Dictionary<Type, List<Action>>();

        public TSubset Load<TSubset>()
        {
            lock (_subsets)
            {
                object subset;
                if (!_subsets.TryGetValue(typeof(TSubset), out subset))
                {
                    _subsets[typeof(TSubset)] = subset = new SubsetProxy(typeof(TSubset)).GetTransparentProxy();
                }
                return (TSubset)subset;
            }
        }

        /// <summary>
        /// Stores the value of one property of a subset, as the administration console would.
        /// </summary>
        public InMemoryConfigurationService Set<TSubset, TValue>(Expression<Func<TSubset, TValue>> property, TValue value)
        {
            var subset = Load<TSubset>();
            var name = ((MemberExpression)property.Body).Member.Name;
            var proxy = RemotingServices.GetRealProxy(subset) as SubsetProxy;
            if (proxy != null)
            {
                proxy.Values[name] = value;
            }
            else
            {
                typeof(TSubset).GetProperty(name).SetValue(subset, value, null);
            }
            return this;
        }

        public void Save(object subset)
        {
            var proxy = RemotingServices.IsTransparentProxy(subset) ? RemotingServices.GetRealProxy(subset) as SubsetProxy : null;
            var types = proxy != null ? new[] { proxy.SubsetType } : subset.GetType().GetInterfaces();
            List<Action> handlers;
            lock (_subsets)
            {
                foreach (var type in types)
                {
                    _subsets[type] = subset;
                }
                handlers = types.Where(_handlers.ContainsKey).SelectMany(type => _handlers[type]).ToList();
            }
            handlers.ForEach(handler => handler());
        }

        public void SubscribeToSubsetUpdatedEvent(Type subsetType, Action handler)
        {
            lock (_subsets)
            {
                List<Action> handlers;
                if (!_handlers.TryGetValue(subsetType, out handlers))
                {
                    _handlers[subsetType] = handlers = new List<Action>();
                }
                handlers.Add(handler);
            }
        }

        public void SubscribeToSubsetUpdatedEvent<TSubset>(Action handler)
        {
            SubscribeToSubsetUpdatedEvent(typeof(TSubset), handler);
        }

        /// <summary>
        /// An object of a subset interface whose properties are kept in a dictionary.
        /// </summary>
        private sealed class SubsetProxy : RealProxy
        {
            public SubsetProxy(Type subsetType)
                : base(subsetType)
            {
                SubsetType = subsetType;
            }

            public Type SubsetType { get; private set; }

            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                if (method.Name.StartsWith("set_"))
                {
                    Values[method.Name.Substring(4)] = call.InArgs[0];
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
                if (method.Name.StartsWith("get_"))
                {
                    object value;
                    if (!Values.TryGetValue(method.Name.Substring(4), out value) && method.ReturnType.IsValueType)
                    {
                        value = Activator.CreateInstance(method.ReturnType);
                    }
                    return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
                }
                if (method.Name == "GetType")
                {
                    return new ReturnMessage(SubsetType, null, 0, call.LogicalCallContext, call);
                }
                return new ReturnMessage(new NotSupportedException(method.Name + " is not a property of " + SubsetType.Name), call);
            }
        }
    }
}
