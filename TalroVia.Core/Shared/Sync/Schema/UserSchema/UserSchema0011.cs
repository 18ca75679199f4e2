/*
 * Migration 11 recreates the table for GalleryEntity, which pairs a tile Guid with a blob Guid.
 */
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Schema;
using System;
using System.Threading;
using System.Threading.Tasks;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Sync.Models;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Schema.UserSchema;

[Migration(11)]
public class UserSchema0011 : ISchemaMigrator
{
    public async Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion, IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
    {
        await connection.TryRecreateTableAsync<GalleryEntity>(true);
    }
}
