/*
 * Migration 2 of the per-user schema, which adds the VersionStorageModel table. Like migration 1,
 * it only creates a table, ignores the progress, cancellation and version arguments, and returns
 * the creation task without awaiting it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.EntityModel.Synchronization.EntityManagement;
using Prinonor.EntityModel.Synchronization.Models.Database;

namespace Prinonor.EntityModel.Synchronization.Services.Database.UserSchema
{
    [Migration(2)]
    public class UserSchema0002 : ISchemaMigrator
    {
        public Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion,
            IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
        {
            return connection.CreateTableAsync<VersionStorageModel>();
        }
    }
}
