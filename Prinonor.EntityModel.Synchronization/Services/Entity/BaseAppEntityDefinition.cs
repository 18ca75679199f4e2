/*
 * Holds the registry of synchronized entity types. The constructor calls Init, which creates the
 * JSON HTTP client and three sync step builders that every entity shares. Subclasses register
 * entities in SetupEntities by calling Add. Each Add picks a builder from the direction and
 * activation flag, registers a RemoteAdapter for the endpoint, and stores an EntityDefinition in
 * both a list and a type-keyed dictionary. The list drives CreateEntityManager, which gives each
 * registered type a SQLite repository on one connection, and it supplies the user schema's model
 * types.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Implementations;
using Prinonor.EntityModel.Sqlite.Transactional;
using Prinonor.EntityModel.Sqlite;
using Prinonor.EntityModel.Synchronization.Implementations;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using Prinonor.EntityModel.Transactional;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Prinonor.EntityModel.Synchronization.Services.Entity
{
    public class BaseAppEntityDefinition : IAppEntityDefinition
    {
        protected JsonHttpClient _httpClient;

        /// <summary>
        /// Keyed by entity type; a second Add for the same type replaces the entry here but leaves
        /// two entries in _definitions. Each IdentityEntitySyncStepBuilder receives this same
        /// dictionary instance, so entities added later are visible to builders created earlier.
        /// </summary>
        public readonly Dictionary<Type, EntityDefinition> _definitionsDictionary = new Dictionary<Type, EntityDefinition>();
        /// <summary>
        /// Keeps registration order and is what Entities exposes, so repository creation and schema
        /// model types follow the order of Add calls.
        /// </summary>
        private readonly List<EntityDefinition> _definitions = new List<EntityDefinition>();

        private readonly RemoteAdapterRegistry _remoteAdapterRegistry = new RemoteAdapterRegistry();

        private IncrementalEntitySynchronisationStepBuilder _defaultSyncBehavior;

        private IncrementalEntityDownloadSynchronisationStepBuilder _downloadSyncBehavior;

        private IncrementalEntityUploadSynchronisationStepBuilder _uploadSyncBehavior;
        private readonly IHttpClientProvider _clientProvider;

        public IEnumerable<EntityDefinition> Entities
        {
            get { return _definitions; }
        }

        public IRemoteAdapterRegistry RemoteAdapterRegistry
        {
            get
            {
                return _remoteAdapterRegistry;
            }
        }

        public BaseAppEntityDefinition(IHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider;

            // Init is virtual, so an override runs here, before the body of any derived
            // constructor has executed.
            Init();
        }

        public virtual void Init()
        {
            // Every request through _httpClient uses SerializationContractResolver for JSON.
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new SerializationContractResolver()
            });

            _httpClient = new JsonHttpClient(serializer, _clientProvider.HttpClient);

            _defaultSyncBehavior = new IncrementalEntitySynchronisationStepBuilder();

            // Download and upload builders both wrap the single default builder, and each is one
            // instance shared by all entities with that direction.
            _downloadSyncBehavior = new IncrementalEntityDownloadSynchronisationStepBuilder(_defaultSyncBehavior);
            _uploadSyncBehavior = new IncrementalEntityUploadSynchronisationStepBuilder(_defaultSyncBehavior);
        }

        public virtual void SetupEntities()
        {
        }

        /// <summary>
        /// Relies on Init having run, because the step builders and _httpClient are read here. The
        /// adapter uses the httpClient argument, while the repair builder uses _httpClient.
        /// Example: Add&lt;Foo&gt;(client, "foo") with defaults is Incoming and activated, so it
        /// gets _downloadSyncBehavior.
        /// </summary>
        protected void Add<TEntity>(JsonHttpClient httpClient, string endpoint, SynchronizationDirection synchronizationDirection = SynchronizationDirection.Incoming, bool isActivated = true) where TEntity : class, ISynchronizable<Guid, long>, new()
        {
            var synchronizationStepBuilder = GetSyncHandler(synchronizationDirection, isActivated);

            AddAdapter<TEntity>(httpClient, endpoint);

            // A new repair builder is made per entity, but all of them share the dictionary and
            // client.
            var identitySyncStepBuilder = new IdentityEntitySyncStepBuilder { DefinitionsDictionary = _definitionsDictionary, Client = _httpClient };

            var entityDefinition = new EntityDefinition<TEntity>(new List<IEntitySynchronizationStepBuilder>
            {
                synchronizationStepBuilder
            }, identitySyncStepBuilder)
            { Endpoint = endpoint, SyncDirection = synchronizationDirection };
            _definitionsDictionary[typeof(TEntity)] = entityDefinition;
            _definitions.Add(entityDefinition);
        }

        private IEntitySynchronizationStepBuilder GetSyncHandler(SynchronizationDirection synchronizationDirection,
            bool isActivated)
        {
            // A deactivated entity gets a no-op builder whatever its direction; its adapter and
            // definition are still registered below.
            if (!isActivated)
            {
                return new NoopEntitySynchronisationStepBuilder();
            }

            switch (synchronizationDirection)
            {
                case SynchronizationDirection.Incoming:
                    return _downloadSyncBehavior;
                case SynchronizationDirection.Outgoing:
                    return _uploadSyncBehavior;
                // Any direction other than Incoming or Outgoing falls back to the shared default
                // builder.
                default:
                    return _defaultSyncBehavior;
            }
        }

        private void AddAdapter<TEntity>(JsonHttpClient httpClient, string endpoint) where TEntity : class, ISynchronizable<Guid, long>, new()
        {
            // Adapters are keyed by entity type with Guid identifiers; the registry decides what
            // happens on a repeated type.
            var remoteAdapter = new RemoteAdapter<TEntity, Guid>(httpClient, endpoint);
            _remoteAdapterRegistry.AddRemoteAdapter<TEntity>(remoteAdapter);
        }

        public EntityManager CreateEntityManager(SQLiteAsyncConnectionExt connection)
        {
            // All repositories share this connection, and transactions go through the same
            // wrapper.
            var transactionable = new SqliteTransactionable(connection);
            var entityManager = new EntityManager(transactionable);
            foreach (var entity in Entities)
            {
                entityManager.AddRepository(entity.Type, entity.CreateRepository(connection));
            }

            // A User repository is always added in addition to the registered entities.
            entityManager.AddRepository(new SqliteEntityRepository<Models.Database.User.User>(connection));

            return entityManager;
        }

        public EntityDefinition Get(Type type)
        {
            // Throws KeyNotFoundException for a type that was never passed to Add.
            return _definitionsDictionary[type];
        }
    }
}
