/*
 * Describes how one entity type is stored and synchronized. The non-generic base lets definitions
 * of mixed types sit in one collection, holding the endpoint, direction, regular step builders and
 * one repair step builder. The generic subclass binds these to TEntity: it creates a SQLite
 * repository and builds an EntitySynchronisationBuilder, adding the repair step when a repair is
 * requested for this type or for all types.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Sqlite;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;

namespace Prinonor.EntityModel.Synchronization.Services.Entity
{
    public abstract class EntityDefinition
    {
        /// <summary>
        /// Never modified after construction; GetSyncStepBuilder copies it before adding the repair
        /// step.
        /// </summary>
        protected readonly List<IEntitySynchronizationStepBuilder> SyncStepBuilders;
        protected readonly IdentityEntitySyncStepBuilder RepairSyncStepBuilder;

        public abstract Type Type { get; }

        protected EntityDefinition(List<IEntitySynchronizationStepBuilder> syncStepBuilders, IdentityEntitySyncStepBuilder repairSyncStepBuilder)
        {
            RepairSyncStepBuilder = repairSyncStepBuilder;
            SyncStepBuilders = syncStepBuilders;
        }

        public string Endpoint { get; set; }

        public SynchronizationDirection SyncDirection { get; set; }

        public abstract IEntityRepository CreateRepository(SQLiteAsyncConnectionExt userConnection);

        public abstract IEntitySynchronisationBuilder GetSyncStepBuilder(SQLiteAsyncConnectionExt userConnection, Type repairSyncType, bool repairAll);
    }

    public class EntityDefinition<TEntity> : EntityDefinition where TEntity : class, ISynchronizable<Guid, long>, new()
    {
        public EntityDefinition(List<IEntitySynchronizationStepBuilder> syncStepBuilders, IdentityEntitySyncStepBuilder repairSyncStepBuilder) : base(syncStepBuilders, repairSyncStepBuilder)
        {}

        public override Type Type => typeof(TEntity);

        public override IEntityRepository CreateRepository(SQLiteAsyncConnectionExt userConnection)
        {
            return new SqliteEntityRepository<TEntity>(userConnection);
        }

        public override IEntitySynchronisationBuilder GetSyncStepBuilder(SQLiteAsyncConnectionExt userConnection, Type repairSyncType, bool repairAll)
        {
            // Example: on EntityDefinition<Foo>, repairSyncType typeof(Foo) or repairAll true adds
            // the repair step; typeof(Bar) with repairAll false does not.
            if (Type == repairSyncType || repairAll)
            {
                // The repair builder is one instance per definition, so this assignment changes
                // shared state and the latest call's connection wins.
                RepairSyncStepBuilder.UserConnection = userConnection;
                // The copy keeps the repair step out of later non-repair builds; it runs after the
                // regular steps.
                var synchronizationStepBuilders = new List<IEntitySynchronizationStepBuilder>(SyncStepBuilders)
                {
                    RepairSyncStepBuilder
                };
                return new EntitySynchronisationBuilder<TEntity, Guid, long>(userConnection, synchronizationStepBuilders);
            }

            return new EntitySynchronisationBuilder<TEntity, Guid, long>(userConnection, SyncStepBuilders);
        }
    }
}
