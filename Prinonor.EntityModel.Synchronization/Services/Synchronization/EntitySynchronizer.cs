/*
 * Writes synchronized entities straight into SQLite in batches and sends any elements that fail
 * there to the inserter of the base builder. It also supplies an identity step builder whose
 * remote fetcher reads entity identities over JSON HTTP and whose local fetcher reads them from
 * the user's SQLite connection. Both fetchers get their dependencies from properties that must be
 * assigned before the fetchers are created.
 */
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Utils;
using Prinonor.Common.Sqlite.Utils.Batch;
using Prinonor.Common.Streaming;
using Prinonor.EntityModel.Synchronization.Implementations.IdentityGuided;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Identity;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.EntityIdentityFetcher;
using Prinonor.EntityModel.Synchronization.Stats;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    /// <summary>
    /// Overrides only how entities are inserted and deleted; step handling stays in the base
    /// builder, which receives the step builders.
    /// </summary>
    internal class EntitySynchronisationBuilder<T, Key, Version> : BaseEntitySynchronisationBuilder<T, Key, Version>
        where T : class, ISynchronizable<Key, Version>
        where Key : IComparable, IComparable<Key>, IEquatable<Key>
        where Version : IComparable, IComparable<Version>, IEquatable<Version>
    {
        private readonly SQLiteAsyncConnectionExt _connection;
        
        public EntitySynchronisationBuilder(SQLiteAsyncConnectionExt connection, params IEntitySynchronizationStepBuilder[] stepBuilders) 
            : this(connection, stepBuilders.ToList()) { }

        public EntitySynchronisationBuilder(SQLiteAsyncConnectionExt connection, List<IEntitySynchronizationStepBuilder> stepBuilders)
            : base(stepBuilders)
        {
            _connection = connection;
        }

        public override IStreamedOperation<T> CreateInserter(ISynchronizationContext context, SynchronizationParameter syncParameter)
        {
            // The fallback is built on every call, before the SQL inserter exists, so the error
            // callback below can close over it.
            var fallbackInserter = base.CreateInserter(context, syncParameter);
            // The callback ignores its first argument and hands the rejected elements to the
            // fallback. Elements the SQL insert cannot store are pushed through the base builder's
            // path, and the sync does not lose them.
            return new SqlStreamedInsert<T>(_connection, InsertType.Insert, 999, (_, errorElements)=>OnInsertError(fallbackInserter, errorElements));
        }

        /// <summary>
        /// Completes when the fallback has taken every failed element; if the fallback fails, that
        /// failure reaches the SQL inserter's error handling.
        /// </summary>
        Task OnInsertError(IStreamedOperation<T> fallbackInserter, List<T> errorElements)
        {
            return fallbackInserter.PushAll(errorElements);
        }

        public override IStreamedEntityDeleter<T, Key> CreateDeleter(ISynchronizationContext context, SynchronizationParameter syncParameter)
        {
            // Unlike the inserter, the deleter ignores the context and the parameters and has no
            // fallback. It uses the same 999 argument as the inserter.
            return new SqlStreamedEntityDeleter<T, Key>(_connection, 999);
        }
    }

    /// <summary>
    /// Shares its name with its base class, which is why the base is qualified with its full
    /// namespace.
    /// </summary>
    public class IdentityEntitySyncStepBuilder : Implementations.TaskFunction.Identity.IdentityEntitySyncStepBuilder
    {
        /// <summary>
        /// The fetchers read these three properties when they are created. A property still unset
        /// at that time is passed to the fetcher as null.
        /// </summary>
        public Dictionary<Type, EntityDefinition> DefinitionsDictionary { get; set; }
        public JsonHttpClient Client { get; set; }
        public SQLiteAsyncConnectionExt UserConnection { get; set; }

        /// <summary>
        /// The context is ignored; every call creates a new HTTP-backed fetcher from the current
        /// definitions and client.
        /// </summary>
        protected override IEntityIdentityFetcher<Key, Version> CreateRemoteFetcher<T, Key, Version>(ISynchronizationContext context)
        {
            return new RemoteEntityIdentityFetcher<Key, Version>(DefinitionsDictionary, Client);
        }

        protected override IEntityIdentityFetcher<Key, Version> CreateLocalFetcher<T, Key, Version>(ISynchronizationContext context)
        {
            // Local identities are read through the user connection held at call time, not at
            // construction.
            return new LocalEntityIdentityFetcher<Key, Version>(UserConnection);
        }
    }
}
