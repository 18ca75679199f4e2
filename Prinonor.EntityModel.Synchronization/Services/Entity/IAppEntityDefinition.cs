/*
 * Holds the app's entity definitions, looked up by CLR type, alongside a remote adapter registry,
 * and builds an EntityManager over a given SQLite connection.
 */
using Prinonor.Common.Sqlite.Database;
using System;
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Services.Entity
{
    public interface IAppEntityDefinition
    {
        void SetupEntities();

        IEnumerable<EntityDefinition> Entities { get; }
        EntityDefinition Get(Type type);

        IRemoteAdapterRegistry RemoteAdapterRegistry { get; }

        Prinonor.EntityModel.Implementations.EntityManager CreateEntityManager(SQLiteAsyncConnectionExt connection);
    }
}
