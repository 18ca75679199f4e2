/*
 * Migration 2 of the main app database, which adds the ActiveUser table. DatabaseService registers
 * a repository for that table on the main connection. Only the connection argument is used; the
 * progress, cancellation and version arguments are ignored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Services.Database.AppSchema
{
    [Migration(2)]
    public class AppSchema0002 : ISchemaMigrator
    {
        public async Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion,
            uint toVersion, IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
        {
            await connection.CreateTableAsync<ActiveUser>().AnyContext();
        }
    }
}
