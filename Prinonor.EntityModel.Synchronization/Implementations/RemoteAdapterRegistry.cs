/*
 * Maps entity types to the remote adapters that synchronize them, filled either from a dictionary
 * passed in or through chained AddRemoteAdapter calls. Lookups use the exact Type key and do not
 * search base types or interfaces. They return null when no adapter is registered.
 */
using Prinonor.Common;
using System;
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public class RemoteAdapterRegistry : IRemoteAdapterRegistry
    {
        private readonly IDictionary<Type, IRemoteAdapter> _remoteAdapter;

        public RemoteAdapterRegistry(IDictionary<Type, IRemoteAdapter> remoteAdapter)
        {
            SimpleContracts.RequiresNotNull(remoteAdapter, nameof(remoteAdapter));
            // Rejects null adapter values and names the offending key in the message. The
            // dictionary is kept by reference, so later additions also change the caller's
            // dictionary.
            foreach (Type type in remoteAdapter.Keys)
            {
                SimpleContracts.RequiresNotNull(remoteAdapter[type], $"{nameof(remoteAdapter)}[{type}]");
            }

            _remoteAdapter = remoteAdapter;
        }

        public RemoteAdapterRegistry()
        {
            _remoteAdapter = new Dictionary<Type, IRemoteAdapter>();
        }

        public RemoteAdapterRegistry AddRemoteAdapter(Type type, IRemoteAdapter adapter)
        {
            SimpleContracts.RequiresNotNull(type, nameof(type));
            SimpleContracts.RequiresNotNull(adapter, nameof(adapter));

            // Registering a type again replaces its adapter. Returns this so registrations can be
            // chained.
            _remoteAdapter[type] = adapter;
            return this;
        }

        public RemoteAdapterRegistry AddRemoteAdapter<T>(IRemoteAdapter adapter)
        {
            return AddRemoteAdapter(typeof(T), adapter);
        }

        public IRemoteAdapter<T, Key, Version> RemoteAdapterFor<T, Key, Version>() where T : ISynchronizable<Key, Version>
            where Key : IComparable, IComparable<Key>, IEquatable<Key>
            where Version : IComparable, IComparable<Version>, IEquatable<Version>
        {
            // The cast yields null when nothing is registered for T. It throws
            // InvalidCastException if the adapter stored for T does not implement the matching
            // generic interface.
            return (IRemoteAdapter<T, Key, Version>)RemoteAdapterFor(typeof(T));
        }

        public IRemoteAdapter RemoteAdapterFor(Type synchronizableType)
        {
            _remoteAdapter.TryGetValue(synchronizableType, out IRemoteAdapter remoteAdapter);
            return remoteAdapter;
        }
    }
}
