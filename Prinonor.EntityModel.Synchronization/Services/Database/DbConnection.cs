using System;
using System.Data.Common;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using Prinonor.EntityModel.Implementations;
using Prinonor.EntityModel.Sqlite.Transactional;
using Prinonor.EntityModel.Synchronization.EntityManagement;
using JetBrains.Annotations;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    /// <summary>
    /// Wraps one database connection with its entity manager and transactionable. A main connection
    /// has only the primary members; a user connection also carries a separate synchronization
    /// connection and a sync state entity manager.
    /// </summary>
    public sealed class DbConnection
    {
        private readonly ISyncStateEntityManager _syncStateEntityManager;

        private readonly SQLiteAsyncConnectionExt _synchronizationConnection;
        private readonly IEntityManager _synchronizationEntityManager;
        private readonly Prinonor.EntityModel.Transactional.ITransactionable _synchronizationTransactionable;

        /// <summary>
        /// The unique id of this connetion
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// The database connection
        /// </summary>
        [NotNull]
        public SQLiteAsyncConnectionExt Connection { get; }

        /// <summary>
        /// The entity manager managing database entities with this connection.
        /// </summary>
        [NotNull]
        public IEntityManager EntityManager { get; }

        /// <summary>
        /// The sync state entity manager managing database entities of this connection.
        /// </summary>
        [NotNull]
        public ISyncStateEntityManager SyncStateEntityManager => _syncStateEntityManager
            ?? throw new InvalidOperationException("Cannot use sync state entity manager on main connection!");

        /// <summary>
        /// The transactionable enabling transactional execution on this connection.
        /// </summary>
        [NotNull]
        public Prinonor.EntityModel.Transactional.ITransactionable Transactionable { get; }

        /// <summary>
        /// The synchronization database connection
        /// </summary>
        [NotNull]
        public SQLiteAsyncConnectionExt SynchronizationConnection => _synchronizationConnection
            ?? throw new InvalidOperationException("Cannot use sync state entity manager on main connection!");

        /// <summary>
        /// The entity manager managing database entities with this connection.
        /// </summary>
        [NotNull]
        public IEntityManager SynchronizationEntityManager => _synchronizationEntityManager
            ?? throw new InvalidOperationException("Cannot use sync state entity manager on main connection!");

        /// <summary>
        /// The synchronizationable enabling transactional execution on this connection.
        /// </summary>
        [NotNull]
        public Prinonor.EntityModel.Transactional.ITransactionable SynchronizationTransactionable => _synchronizationTransactionable
            ?? throw new InvalidOperationException("Cannot use sync state entity manager on main connection!");

        /// <summary>
        /// The manager responsible for ensuring all SqlViews are created.
        /// </summary>
        public SqlViewManager SqlViewManager { get; }

        /// <summary>
        /// Creates the main database connection used for non user related content
        /// </summary>
        /// <param name="connection">Connection to database</param>
        /// <returns> A database connection</returns>
        [NotNull]
        public static DbConnection CreateMainConnection(SQLiteAsyncConnectionExt connection, EntityManager entityManager)
        {
            // The main connection always has Guid.Empty as its id and no synchronization members,
            // so those getters throw InvalidOperationException on it.
            return new DbConnection(Guid.Empty, connection, entityManager);
        }

        private DbConnection(Guid id, [NotNull] SQLiteAsyncConnectionExt connection, [NotNull] EntityManager entityManager)
        {
            Id = id;

            Connection = connection;
            EntityManager = entityManager;

            // Transactions come from the entity manager, so RunInTransaction and the entity
            // manager share one transaction scope.
            Transactionable = entityManager.Transactionable;

            // Each DbConnection keeps its own view cache, and views are only created on
            // Connection, never on the synchronization connection.
            SqlViewManager = new SqlViewManager(connection);
        }

        /// <summary>
        /// Creates the user database connection used for user related content
        /// </summary>
        /// <param name="id">User id</param>
        /// <param name="connection">Connection to database</param>
        /// <returns> A database connection</returns>
        [NotNull]
        public static DbConnection CreateUserConnection(Guid id, ISynchronizableStatusConstraintsCollection statusConstraint, [NotNull] SQLiteAsyncConnectionExt connection, [NotNull] EntityManager entityManager, [NotNull] SQLiteAsyncConnectionExt synchronizationConnection, [NotNull] EntityManager synchronizationEntityManager)
        {
            return new DbConnection(id, statusConstraint, connection, entityManager, synchronizationConnection, synchronizationEntityManager);
        }

        private DbConnection(Guid id, ISynchronizableStatusConstraintsCollection statusConstraint, [NotNull] SQLiteAsyncConnectionExt connection, [NotNull] EntityManager entityManager, [NotNull] SQLiteAsyncConnectionExt synchronizationConnection, [NotNull] EntityManager synchronizationEntityManager)
        {
            Id = id;

            Connection = connection;
            EntityManager = entityManager;
            // The sync state manager wraps the primary entity manager, not the synchronization
            // one.
            _syncStateEntityManager = new SyncStateEntityManager(entityManager, statusConstraint);

            Transactionable = entityManager.Transactionable;

            _synchronizationConnection = synchronizationConnection;
            _synchronizationEntityManager = synchronizationEntityManager;
            // The synchronization side has its own transactionable, so a transaction on Connection
            // does not cover work on SynchronizationConnection.
            _synchronizationTransactionable = synchronizationEntityManager.Transactionable;

            SqlViewManager = new SqlViewManager(connection);
        }

        /// <summary>
        /// Runs the given action with this connection inside a transaction.
        /// </summary>
        public Task RunInTransaction(Func<SQLiteAsyncConnectionExt, Task> action)
        {
            // The action always receives Connection; work on SynchronizationConnection needs
            // SynchronizationTransactionable instead.
            return Transactionable.RunInTransaction(() => action(Connection));
        }

        /// <summary>
        /// Runs the given action with this connection inside a transaction and returns its result.
        /// </summary>
        public Task<T> RunInTransaction<T>(Func<SQLiteAsyncConnectionExt, Task<T>> action)
        {
            return Transactionable.RunInTransaction(() => action(Connection));
        }
    }
}
