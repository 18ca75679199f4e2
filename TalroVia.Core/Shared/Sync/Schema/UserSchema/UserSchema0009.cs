/*
 * Migration 9 recreates the table for the Tile model type. That is a different type from the
 * TileEntity recreated in migration 6.
 */
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Schema;
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Serilog;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Sync.Models;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Schema.UserSchema;

[Migration(9)]
public class UserSchema0009 : ISchemaMigrator
{
    public async Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion, IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
    {
        // The only call in this migration; Migrate completes when it does.
        await connection.TryRecreateTableAsync<Tile>(true);
    }
}
