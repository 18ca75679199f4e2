/*
 * Migration 1 of the per-user database schema, which creates the LastRepairSync table.
 * DatabaseService calls the user schema manager's Update each time it opens a user database. The
 * other arguments are ignored, and sqlite-net's table-creation task is returned without awaiting
 * it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.EntityModel.Synchronization.EntityManagement;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Serilog;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Services.Database.UserSchema
{
    [Migration(1)]
    public class UserSchema0001 : ISchemaMigrator
    {
        public Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion,
            IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
        {
            return connection.CreateTableAsync<LastRepairSync>();
        }
    }
}
