/*
 * Assembles the incoming identity-based synchronization for one entity type from four parts: a
 * remote adapter from the registry, a remote identity fetcher supplied by a subclass, a local
 * fetcher and an id retriever. All of them go to a single IdentitySyncWorker together with the
 * inserter and deleter. Subclasses must supply CreateRemoteFetcher and may override
 * CreateLocalFetcher.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Common.Streaming;
using Prinonor.EntityModel.Synchronization.Extensions;
using Prinonor.EntityModel.Synchronization.Implementations.IdentityGuided;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Identity
{
    public abstract class IdentityEntitySyncStepBuilder : IEntitySynchronizationStepBuilder
    {
        public IEnumerable<EntityWorker> Build<T, Key, Version>(ISynchronizationContext context, IStreamedOperation<T> inserter, IStreamedEntityDeleter<T, Key> deleter)
            where T : class, ISynchronizable<Key, Version>
            where Key : IComparable, IComparable<Key>, IEquatable<Key>
            where Version : IComparable, IComparable<Version>, IEquatable<Version>
        {
            var remoteAdapter = context.RemoteAdapterRegistry.RemoteAdapterFor<T, Key, Version>();
            var remoteFetcher = CreateRemoteFetcher<T, Key, Version>(context);
            var localFetcher = CreateLocalFetcher<T, Key, Version>(context);
            
            // Resolves the status spec for Unmodified semantics among T's status constraints; its
            // identifier is the only entry in the set given to the id retriever.
            var statusSpec = context.StatusConstraintsCollection
                .ConstraintsForSynchronizable<T>()
                .EnforceFirstStatusWithSemantics(SynchronizationSemantics.Unmodified);

            // The worker excludes the ids this retriever yields from downloads, updates and
            // deletions.
            IIdRetriever forbiddenIdRetriever = new RepositoryIdRetriever(context.EntityManager, new HashSet<string>() { statusSpec.Identifier});
            
            // The worker stores the deleter as a key-only operation, so it receives just the ids
            // of entities to remove.
            var worker = new IdentitySyncWorker<T, Key, Version>(remoteFetcher, remoteAdapter, localFetcher, forbiddenIdRetriever, inserter, deleter);

            // Returns one worker per entity type, wrapped in a list.
            return new List<EntityWorker> { worker };
        }

        /// <summary>
        /// Creats the remote fetcher 
        /// </summary>
        /// <typeparam name="T">The synchronizable type</typeparam>
        /// <typeparam name="Key">The synchonizable key</typeparam>
        /// <typeparam name="Version">The synchronizable version</typeparam>
        /// <param name="context">the context</param>
        protected abstract IEntityIdentityFetcher<Key, Version> CreateRemoteFetcher<T, Key, Version>(ISynchronizationContext context) 
            where T : class, ISynchronizable<Key, Version> 
            where Key : IComparable, IComparable<Key>, IEquatable<Key>
            where Version : IComparable, IComparable<Version>, IEquatable<Version>;

        /// <summary>
        /// Creates the local fetcher
        /// </summary>
        /// <typeparam name="T">The synchronizable type</typeparam>
        /// <typeparam name="Key">The synchonizable key</typeparam>
        /// <typeparam name="Version">The synchronizable version</typeparam>
        /// <param name="context">the context</param>
        /// <returns>the fetcher</returns>
        protected virtual IEntityIdentityFetcher<Key, Version> CreateLocalFetcher<T, Key, Version>(ISynchronizationContext context)
            where T : class, ISynchronizable<Key, Version> 
            where Key : IComparable, IComparable<Key>, IEquatable<Key>
            where Version : IComparable, IComparable<Version>, IEquatable<Version>
        {
            // By default only local entities in the Unmodified status are compared with the remote
            // side. This recomputes the same spec as Build, so an override that picks another
            // status does not change the id retriever's set.
            var statusSpec = context.StatusConstraintsCollection
                .ConstraintsForSynchronizable<T>()
                .EnforceFirstStatusWithSemantics(SynchronizationSemantics.Unmodified);

            return new RepositoryIdentityFetcher<T, Key, Version>(context.EntityManager, statusSpec);
        }
    }
}
