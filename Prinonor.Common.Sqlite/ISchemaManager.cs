using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;

namespace Prinonor.Common.Sqlite
{
    /// <summary>
    /// Builds, updates, recreates and drops the schema of a database.
    /// </summary>
    public interface ISchemaManager
    {
        /// <summary>
        /// Version of the schema this manager builds.
        /// </summary>
        uint TargetSchemaVersion { get; }

        /// <summary>
        /// Version currently stored in the database.
        /// </summary>
        Task<int> GetDatabaseSchemaVersion(SQLiteAsyncConnectionExt connection);

        Task Create(SQLiteAsyncConnectionExt connection);

        Task Update(SQLiteAsyncConnectionExt connection);

        Task Recreate(SQLiteAsyncConnectionExt connection);

        Task Drop(SQLiteAsyncConnectionExt connection);
    }

    /// <summary>
    /// Migrates a database schema from one version to another.
    /// </summary>
    public interface ISchemaMigrator
    {
        /// <summary>
        /// Migrates from fromVersion up to toVersion; fromVersion is signed as read from the
        /// database.
        /// </summary>
        Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion,
            IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// A custom script run when a schema is set up and torn down.
    /// </summary>
    public interface ISqlScript
    {
        /// <summary>
        /// Setup runs when the schema is created, Teardown when it is dropped.
        /// </summary>
        Task Setup(SQLiteAsyncConnectionExt connection);

        Task Teardown(SQLiteAsyncConnectionExt connection);
    }
}
