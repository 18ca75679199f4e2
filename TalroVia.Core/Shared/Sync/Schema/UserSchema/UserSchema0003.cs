/*
 * A migrator that makes no schema change: Migrate hands back a task that is already complete, so
 * whoever awaits it goes on at once.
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
using SQLite;

namespace TalroVia.Core.Shared.Sync.Schema.UserSchema;

[Migration(1)]
public class UserSchema0003 : ISchemaMigrator
{
    public Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion, IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
    {
        // Task.CompletedTask meets the Task-returning contract without making the method async.
        return Task.CompletedTask;
    }
}
