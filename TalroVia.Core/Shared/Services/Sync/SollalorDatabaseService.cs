/*
 * Opens and caches SQLite connections for a shared main database and for one logged-in user at a
 * time. The main connection is created on first request, with the main schema applied when the
 * underlying connection service had none, and is then reused. The user connection is replaced
 * whenever a different user id is requested, and the previous one is closed first. Two async locks
 * keep concurrent callers from opening duplicate connections or swapping the cached user
 * connection at the same time. Transaction helpers run callbacks on the main connection, and
 * deleting a user closes that user's connection before removing its database file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Sqlite.Services;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Implementations;
using Prinonor.EntityModel.Synchronization;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Sqlite.Transactional;
using Prinonor.EntityModel.Sqlite;
using Prinonor.EntityModel.Synchronization.Services.Configuration;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using Nito.AsyncEx;
using SQLite;
using Prinonor.Common.Sqlite.Database;

namespace TalroVia.Core.Shared.Services.Sync
{
    public class SollalorDatabaseService : IDatabaseService
    {
        private readonly IDatabasePathService _databasePathService;
        private readonly IAppSchemaManager _appSchemaManager;
        private readonly IAppEntityDefinition _appEntityDefinition;
        private readonly ISynchronizableStatusConstraintsCollection _statusConstraints;

        /// <summary>
        /// Each lock guards one of the cached connection fields below, so creating a connection on
        /// first use or replacing it happens for one caller at a time.
        /// </summary>
        private readonly AsyncLock _mainConnectionLock = new AsyncLock();
        private readonly AsyncLock _activeUserConnectionLock = new AsyncLock();

        private DbConnection? _mainConnection;
        private DbConnection? _userConnection;

        private readonly IDatabaseConfiguration _databaseConfiguration;
        private readonly IDatabaseConnectionService _databaseConnectionService;

        public SollalorDatabaseService(IDatabasePathService databasePathService, ISynchronizableStatusConstraintsCollection statusConstraints, IAppEntityDefinition appEntityDefinition, IAppSchemaManager appSchemaManager)
        {
            _databasePathService = SimpleContracts.NotNull(databasePathService);
            _appSchemaManager = SimpleContracts.NotNull(appSchemaManager);
            _appEntityDefinition = SimpleContracts.NotNull(appEntityDefinition);
            _statusConstraints = SimpleContracts.NotNull(statusConstraints);

            // Order matters: the connection service is built from _databaseConfiguration, so the
            // configuration must be set first; the path setup is waited on synchronously through
            // Result inside the constructor.
            _databaseConfiguration = CreateDatabaseConfiguration();
            _databaseConnectionService = CreateDatabaseConnectionService();
        }

        private IDatabaseConfiguration CreateDatabaseConfiguration()
        {
            return _databasePathService.SetupDatabaseMainPath().Result;
        }
        
        private IDatabaseConnectionService CreateDatabaseConnectionService()
        {
            return new DatabaseConnectionService(_databaseConfiguration);
        }

        public async Task<DbConnection> MainConnection()
        {
            using (await _mainConnectionLock.LockAsync().ConfigureAwait(false))
            {
                // Later calls return the cached connection without going back to the connection
                // service.
                if(_mainConnection != null)
                    return _mainConnection;
                
                var connection = _databaseConnectionService.MainConnection;
                
                // The schema is applied only when this service has to set up the connection
                // itself; a connection the service already holds is used as it is.
                if (connection == null)
                {
                    connection = _databaseConnectionService.SetupConnection(null);
                    await _databaseConnectionService.ApplySchema(_appSchemaManager.MainManager, null).AnyContext();
                }

                // The main entity manager registers just the ActiveUser repository on the main
                // database.
                var entityManager = CreateMainEntityManager(connection);
                _mainConnection = DbConnection.CreateMainConnection(connection, entityManager);
            }

            return _mainConnection;
        }

        private static EntityManager CreateMainEntityManager(SQLiteAsyncConnectionExt connection)
        {
            var entityManager = new EntityManager(new SqliteTransactionable(connection));
            entityManager.AddRepository(new SqliteEntityRepository<ActiveUser>(connection));
            return entityManager;
        }

        public async Task RunInMainTransaction(Func<DbConnection, Task> action)
        {
            var connection = await MainConnection().AnyContext();
            // The connection is fetched outside the transaction, then the callback receives that
            // same connection and runs inside its Transactionable.
            await connection.Transactionable.RunInTransaction(() => action(connection)).AnyContext();
        }

        public async Task<T> RunInMainTransaction<T>(Func<DbConnection, Task<T>> action)
        {
            var connection = await MainConnection().AnyContext();
            return await connection.Transactionable.RunInTransaction(() => action(connection)).AnyContext();
        }

        public async Task<DbConnection> UserConnection(Guid userId)
        {
            // Guid.Empty is rejected before the lock is taken, so no connection is ever cached for
            // it.
            SimpleContracts.Requires(userId != Guid.Empty, nameof(userId));

            using(await _activeUserConnectionLock.LockAsync().ConfigureAwait(false))
            {
                // Wenn die eingeloggte Nutzer Id dieselbe ist, kommt die offene Verbindung zurück
                if (_userConnection?.Id == userId)
                    return _userConnection;
                // Wenn nicht wird die alte Verbindung geschlossen und eine neue geöffnet.
                if(_userConnection != null)
                {
                    // The old connections are closed and cleared before new ones are opened, so
                    // this service holds only one user's database open at a time.
                    CloseConnection(_userConnection);
                    _userConnection = null;
                }
                _userConnection = await SetupUserConnection(userId).AnyContext();
                return _userConnection;
            }
        }

        /// <summary>
        /// Returns the cached user connection or null; unlike UserConnection it never opens or
        /// switches a connection.
        /// </summary>
        public async Task<DbConnection?> GetCurrentUserConnection()
        {
            using(await _activeUserConnectionLock.LockAsync().ConfigureAwait(false))
            {
                if(_userConnection != null)
                    return _userConnection;
            }

            return null;
        }
        
        private async Task<DbConnection> SetupUserConnection(Guid userId)
        {
            // The file name comes from the string form of the user id, so each user gets a
            // separate database file under the shared base path.
            var userIdString = userId.ToString();

            var databaseFile = _databaseConfiguration.DatabaseFilename(userIdString);
            var databasePath = Path.Combine(
                _databaseConfiguration.DatabaseBasePath,
                databaseFile
            );

            var connectionStringAsync = new SQLiteConnectionString(databasePath, true, "");
            var userConnection = new SQLiteConnectionWithLock(connectionStringAsync);
            var asyncUserConnection = new SQLiteAsyncConnectionExt(userConnection);

            // The user schema is updated through the first connection before the second one is
            // opened on the same file.
            await _appSchemaManager.UserManager.Update(asyncUserConnection).AnyContext();
            
            // A second connection to the same file serves synchronization, and each connection
            // gets its own entity manager, so sync work and app queries go through separate
            // connection objects.
            var syncConnection = new SQLiteConnectionWithLock(connectionStringAsync);
            var asyncSyncConnection = new SQLiteAsyncConnectionExt(syncConnection);
            
            return DbConnection.CreateUserConnection(
                userId,
                _statusConstraints,
                
                asyncUserConnection, 
                _appEntityDefinition.CreateEntityManager(asyncUserConnection), 
            
                asyncSyncConnection,
                _appEntityDefinition.CreateEntityManager(asyncSyncConnection)
            );
        }

        private static void CloseConnection(DbConnection connection)
        {
            // Each close sits in its own try block, so a failure on the first connection still
            // lets the second one close; errors are logged and never thrown to the caller.
            try
            {
                connection.Connection.SynchronousConnection.Close();
            }
            catch (Exception ex)
            {
                Logger.Error("Could not close user connection! " + ex, nameof(CloseConnection));
            }
            
            try
            {
                connection.SynchronizationConnection.SynchronousConnection.Close();
            }
            catch (Exception ex)
            {
                Logger.Error("Could not close user sync connection! " + ex, nameof(CloseConnection));
            }
        }
        
        public async Task CloseUserConnection(Guid userId)
        {
            using(await _activeUserConnectionLock.LockAsync().ConfigureAwait(false))
            {
                // When no user or a different user is cached, nothing happens, so closing a stale
                // id leaves the current user's connection open.
                if(_userConnection != null && _userConnection.Id == userId)
                {
                    CloseConnection(_userConnection);
                    _userConnection = null;
                }
            }
        }

        public async Task DeleteUserConnection(Guid userId)
        {
            // Closing first releases the cached connections when they belong to this user; the
            // path is then rebuilt the same way SetupUserConnection builds it.
            await CloseUserConnection(userId).AnyContext();
            
            var databaseFile = _databaseConfiguration.DatabaseFilename(userId.ToString());
            var databasePath = Path.Combine(
                _databaseConfiguration.DatabaseBasePath,
                databaseFile
            );

            try
            {
                // A missing file is skipped, and a failed delete is only logged, so the method
                // completes normally either way.
                if(File.Exists(databasePath))
                {
                    File.Delete(databasePath);
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Die Datenbank konnte nicht geloescht werden.");
            }
        }
    }
}
