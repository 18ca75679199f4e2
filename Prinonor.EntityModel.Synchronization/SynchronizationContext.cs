/*
 * Defines a status that pairs a string identifier with a synchronization semantic. It also defines
 * a context that bundles the services one synchronization run uses: version storage, entity
 * manager, remote adapter registry, status constraints and an error setter. The context checks its
 * required services once in its constructor and exposes them read-only.
 */
using Prinonor.Common;
using System;

namespace Prinonor.EntityModel.Synchronization
{
    public class SynchronizableStatus : IEquatable<SynchronizableStatus>
    {
        public string Identifier { get; }
        public SynchronizationSemantics Semantic { get; }

        public SynchronizableStatus(string identifier, SynchronizationSemantics semantic)
        {
            // The identifier must not be null, because Equals calls a method on it.
            SimpleContracts.RequiresNotNull(identifier, nameof(identifier));
            Identifier = identifier;
            Semantic = semantic;
        }

        /// <summary>
        /// Compares identifiers only, ordinally and case-sensitively. "Done" with two different
        /// semantics counts as equal, while "done" and "Done" do not.
        /// </summary>
        public bool Equals(SynchronizableStatus other)
        {
            return Identifier.Equals(other.Identifier);
        }
    }

    public class SynchronizationContext<Key, Version> : ISynchronizationContext
        where Key : IComparable, IComparable<Key>, IEquatable<Key>
        where Version : IComparable, IComparable<Version>, IEquatable<Version>
    {
        public SynchronizationContext(
            IVersionStorage versionStorage, 
            IEntityManager entityManager, 
            IRemoteAdapterRegistry remoteAdapterRegistry, 
            ISynchronizableStatusConstraintsCollection statusConstraintsCollection,
            IEntitySynchronizationErrorSetter errorSetter = null)
        {
            // The four core services are required; a missing one fails at construction, not in the
            // middle of a run.
            VersionStorage = versionStorage ?? throw new ArgumentNullException(nameof(versionStorage));
            EntityManager = entityManager ?? throw new ArgumentNullException(nameof(entityManager));
            RemoteAdapterRegistry = remoteAdapterRegistry ?? throw new ArgumentNullException(nameof(remoteAdapterRegistry));
            StatusConstraintsCollection = statusConstraintsCollection ?? throw new ArgumentNullException(nameof(statusConstraintsCollection));
            // The error setter is the only optional dependency and falls back to the default
            // implementation.
            ErrorSetter = errorSetter ?? new Implementations.DefaultEntitySynchronizationErrorSetter();
        }

        public IVersionStorage VersionStorage { get; }
        public IEntityManager EntityManager { get; }
        public IRemoteAdapterRegistry RemoteAdapterRegistry { get; }
        public ISynchronizableStatusConstraintsCollection StatusConstraintsCollection { get; }
        public IEntitySynchronizationErrorSetter ErrorSetter { get; }
    }
}
