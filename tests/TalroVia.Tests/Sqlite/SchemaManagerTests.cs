/*
 * Tests SchemaManager migrations and the setup of database connections. A database is first
 * brought to version 1 with only the note table. A manager targeting version 3 with note and tag
 * then uses a PartialMigrator over this assembly's Migrations namespace, where Migration2 and
 * Migration3 are marked by their Migration attribute. Recreate and the DatabaseConnectionService
 * options are checked in separate tests.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Schema;
using SQLite;
using Xunit;

namespace TalroVia.Tests.Sqlite
{
    public class SchemaManagerTests
    {
        [Fact]
        public async Task MigratesThroughItsMigrationsAndRecordsTheVersion()
        {
            var connection = TempDatabase.Open();
            // Version 1 creates only note; the row inserted afterwards shows that later migrations
            // keep existing data.
            await new SchemaManager(new[] {typeof(Migrations.Note)}, targetSchemaVersion: 1).Update(connection);
            await connection.InsertAsync(new Migrations.Note {Id = 1, Text = "kept"});

            var manager = new SchemaManager(new[] {typeof(Migrations.Note), typeof(Migrations.Tag)}, targetSchemaVersion: 3)
            {
                Migrator = new PartialMigrator(typeof(SchemaManagerTests).Assembly, typeof(Migrations.Migration2).Namespace)
            };
            // Going from 1 to 3, Migration2 brings the tag table into being and Migration3, which
            // asserts it starts from version 2, inserts the single tag row.
            await manager.Update(connection);

            Assert.Equal(3, await manager.GetDatabaseSchemaVersion(connection));
            Assert.True(await connection.TableExists<Migrations.Tag>());
            Assert.Equal("kept", (await connection.Table<Migrations.Note>().FirstAsync()).Text);
            Assert.Equal(1, await connection.Table<Migrations.Tag>().CountAsync());
        }

        [Fact]
        public async Task ARecreatedSchemaRecordsItsVersion()
        {
            var connection = TempDatabase.Open();
            var manager = new SchemaManager(new[] {typeof(Migrations.Note)}, targetSchemaVersion: 2);

            // Recreate must also record the target version, not only build the tables.
            await manager.Recreate(connection);

            Assert.Equal(2, await manager.GetDatabaseSchemaVersion(connection));
        }

        private class Folder : Prinonor.Common.Sqlite.Configurations.IDatabaseConfiguration
        {
            /// <summary>
            /// Each instance gets its own temporary folder, and DatabaseFilename turns a label into
            /// "label.db" inside it.
            /// </summary>
            public string DatabaseBasePath { get; } = System.IO.Directory.CreateTempSubdirectory().FullName;

            public string DatabaseFilename(string connectionLabel) => connectionLabel + ".db";
        }

        [Fact]
        public async Task AConnectionIsSetUpWithTheServiceSettings()
        {
            var folder = new Folder();
            var service = new Prinonor.Common.Sqlite.Services.DatabaseConnectionService(folder) {StoreDateTimeAsTicks = false};
            var connection = service.SetupConnection();
            await connection.ExecuteAsync("create table stamp (at datetime)");
            await connection.ExecuteAsync("insert into stamp values (?)", new DateTime(2026, 12, 11));

            // With StoreDateTimeAsTicks off, the DateTime parameter is stored as text, which
            // SQLite's typeof reports; as ticks it would be an integer.
            Assert.Equal("text", await connection.ExecuteScalarAsync<string>("select typeof(at) from stamp"));
            var readOnly = new Prinonor.Common.Sqlite.Services.DatabaseConnectionService(folder) {OpenFlags = SQLiteOpenFlags.ReadOnly};
            // Read-only flags cannot create a file, so opening "missing" in the empty folder fails
            // with an SQLiteException.
            Assert.ThrowsAny<SQLiteException>(() => readOnly.SetupConnection("missing"));
        }
    }

    namespace Migrations
    {
        [Table("note")]
        public class Note
        {
            [PrimaryKey] public int Id { get; set; }
            public string Text { get; set; }
        }

        [Table("tag")]
        public class Tag
        {
            [PrimaryKey] public int Id { get; set; }
        }

        [Migration(2)]
        public class Migration2 : ISchemaMigrator
        {
            public Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion,
                IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
            {
                return connection.RecreateTableAsync<Tag>(false);
            }
        }

        [Migration(3)]
        public class Migration3 : ISchemaMigrator
        {
            public async Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion,
                IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
            {
                Assert.Equal(2, fromVersion);
                await connection.InsertAsync(new Tag {Id = 1});
            }
        }
    }
}
