using System;
using System.Data.Common;
using System.IO;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.Common.Sqlite.Services;
using Prinonor.Common.Sqlite.Views;
using Prinonor.EntityModel.Implementations;
using Prinonor.EntityModel.Sqlite;
using Prinonor.EntityModel.Sqlite.Transactional;
using Prinonor.EntityModel.Synchronization.EntityManagement;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Synchronization.Services.Settings;
using JetBrains.Annotations;
using Nito.AsyncEx;
using Serilog;
using SQLite;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    using static Prinonor.Common.SimpleContracts;

    public class DatabaseService : IDatabaseService
    {
        private const SQLiteOpenFlags UserConnectionFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.NoMutex;

        private readonly IDatabasePathService _databasePathService;
        private readonly IAppSchemaManager _appSchemaManager;
        private readonly IAppEntityDefinition _appEntityDefinition;
        private readonly ISynchronizableStatusConstraintsCollection _statusConstraints;

        /// <summary>
        /// There are two separate locks, so switching users never blocks callers that only need the
        /// main connection.
        /// </summary>
        private readonly AsyncLock _mainConnectionLock = new AsyncLock();
        private readonly AsyncLock _activeUserConnectionLock = new AsyncLock();

        private DbConnection _mainConnection;
        private DbConnection _userConnection;

        private readonly AsyncLazy<IDatabaseConfiguration> _databaseConfiguration;
        private readonly AsyncLazy<IDatabaseConnectionService> _databaseConnectionService;

        public DatabaseService(IDatabasePathService databasePathService, ISynchronizableStatusConstraintsCollection statusConstraints, IAppEntityDefinition appEntityDefinition, IAppSchemaManager appSchemaManager)
        {
            _databasePathService = NotNull(databasePathService);
            _appSchemaManager = NotNull(appSchemaManager);
            _appEntityDefinition = NotNull(appEntityDefinition);
            _statusConstraints = NotNull(statusConstraints);

            // The lambdas postpone path setup and connection-service creation until first awaited,
            // so the constructor does no I/O; later awaits reuse the same result.
            _databaseConfiguration = new AsyncLazy<IDatabaseConfiguration>(() => CreateDatabaseConfiguration());
            _databaseConnectionService = new AsyncLazy<IDatabaseConnectionService>(() => CreateDatabaseConnectionService());
        }

        private Task<IDatabaseConfiguration> CreateDatabaseConfiguration()
        {
            return _databasePathService.SetupDatabaseMainPath();
        }

        private async Task<IDatabaseConnectionService> CreateDatabaseConnectionService()
        {
            // The connection service is built from the configuration, so database path setup
            // always completes before it.
            var config = await _databaseConfiguration;

            return new DatabaseConnectionService(config);
        }

        [NotNull]
        public async Task<DbConnection> MainConnection()
        {
            // The lock makes concurrent first callers wait for one setup; after that, every call
            // returns the cached instance.
            using (await _mainConnectionLock.LockAsync().ConfigureAwait(false))
            {
                if (_mainConnection != null) return _mainConnection;

                var connectionService = await _databaseConnectionService;
                var connection = connectionService.MainConnection;
                if (connection == null)
                {
                    connection = connectionService.SetupConnection();
                    await connection.SetPragmas(DBPragmas.Pragmas).AnyContext();
                    await connectionService.ApplySchema(_appSchemaManager.MainManager).AnyContext();
                }

                var entityManager = CreateMainEntityManager(connection);

                // The main connection carries Guid.Empty as its id, which UserConnection rejects
                // as a user id.
                _mainConnection = DbConnection.CreateMainConnection(connection, entityManager);
            }

            return _mainConnection;
        }

        [NotNull]
        private static EntityManager CreateMainEntityManager([NotNull] SQLiteAsyncConnectionExt connection)
        {
            // Transactions run on the same SQLite connection, and the only repository registered
            // is the one for ActiveUser.
            var entityManager = new EntityManager(new SqliteTransactionable(connection));
            entityManager.AddRepository<ActiveUser>(new SqliteEntityRepository<ActiveUser>(connection));
            return entityManager;
        }

        [NotNull]
        private async Task<DbConnection> SetupUserConnection([NotNull] Guid userId)
        {
            var userIdString = userId.ToString();

            var databaseConfiguration = await _databaseConfiguration;

            // The file name comes from the user id's default string form, so each user gets a
            // separate database under the common base path.
            var databaseName = databaseConfiguration.DatabaseFilename(userIdString);
            var connectionPath = Path.Combine(databaseConfiguration.DatabaseBasePath, databaseName);
            // The true argument makes sqlite-net store DateTime values as ticks.
            var connectionString = new SQLiteConnectionString(connectionPath, true, "", null);

            var sqliteConnection = new SQLiteConnectionWithLock(connectionString);
            var asyncUserConnection = new SQLiteAsyncConnectionExt(sqliteConnection);

            try
            {
                await asyncUserConnection.SetPragmas(DBPragmas.Pragmas).AnyContext();
                await _appSchemaManager.UserManager.Update(asyncUserConnection).AnyContext();
            }
            catch (Exception e)
            {
                Log.Error(e, "Could Setup UserConnection");
                sqliteConnection.Close();
                throw;
            }

            // A second connection to the same file, opened after the schema update, serves
            // synchronization. It has its own entity manager and transactionable, so its
            // transactions are separate from those of the data connection.
            var sqliteSyncConnection = new SQLiteConnectionWithLock(connectionString);
            var asyncUserSyncConnection = new SQLiteAsyncConnectionExt(sqliteSyncConnection);

            return DbConnection.CreateUserConnection(userId, _statusConstraints, asyncUserConnection, _appEntityDefinition.CreateEntityManager(asyncUserConnection), asyncUserSyncConnection, _appEntityDefinition.CreateEntityManager(asyncUserSyncConnection));
        }

        /// <summary>
        /// Closes both underlying connections, each in its own try, so a failure on the first still
        /// closes the second. Errors are logged, not thrown. On the main connection,
        /// SynchronizationConnection throws, and only that error is logged.
        /// </summary>
        private static void CloseConnection(DbConnection connection)
        {
            try
            {
                ((SQLiteConnection)connection.Connection.SynchronousConnection).Close();
            }
            catch (Exception e)
            {
                Logger.Error("Could not close user connection! " + e);
            }
            try
            {
                ((SQLiteConnection)connection.SynchronizationConnection.SynchronousConnection).Close();
            }
            catch (Exception e)
            {
                Logger.Error("Could not close user sync connection! " + e);
            }
        }

        [NotNull]
        public async Task<DbConnection> UserConnection(Guid userId)
        {
            // Guid.Empty is refused because it marks the main connection.
            Requires(userId != Guid.Empty);
            using (await _activeUserConnectionLock.LockAsync().ConfigureAwait(false))
            {
                // The same user gets the cached connection. Any other user first closes the cached
                // one, so at most one user database is open at a time.
                if (_userConnection?.Id == userId)
                    return _userConnection;

                if (_userConnection != null)
                {
                    CloseConnection(_userConnection);

                    _userConnection = null;
                }

                _userConnection = await SetupUserConnection(userId).AnyContext();

                return _userConnection;
            }
        }

        /// <summary>
        /// This returns null when no user connection is open; the lock makes it wait for any user
        /// switch still in progress.
        /// </summary>
        public async Task<DbConnection> GetCurrentUserConnection()
        {
            using (await _activeUserConnectionLock.LockAsync().ConfigureAwait(false))
            {
                return _userConnection;
            }
        }

        /// <summary>
        /// This only has an effect when userId matches the open connection; any other id is
        /// ignored.
        /// </summary>
        public async Task CloseUserConnection(Guid userId)
        {
            using (await _activeUserConnectionLock.LockAsync().ConfigureAwait(false))
            {
                if (_userConnection?.Id == userId)
                {
                    CloseConnection(_userConnection);

                    _userConnection = null;
                }
            }
        }

        public async Task RunInMainTransaction([NotNull] Func<DbConnection, Task> action)
        {
            var connection = await MainConnection().AnyContext();

            // The action receives the main connection and runs inside that connection's
            // transaction, so its database work commits or fails as a unit.
            await connection.Transactionable.RunInTransaction(() => action(connection)).AnyContext();
        }

        public async Task<T> RunInMainTransaction<T>([NotNull] Func<DbConnection, Task<T>> action)
        {
            var connection = await MainConnection().AnyContext();

            return await connection.Transactionable.RunInTransaction(() => action(connection)).AnyContext();
        }
    }
}
