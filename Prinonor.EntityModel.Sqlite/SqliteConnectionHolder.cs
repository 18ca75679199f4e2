/*
 * Base for repositories that need a SQLite connection, taken either from a database provider by
 * label on each access or from a connection fixed at construction; which source applies depends on
 * the constructor used, and the provider wins when set.
 */
using Prinonor.Common;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;
using SQLite;

namespace Prinonor.EntityModel.Sqlite {
    public abstract class SqliteConnectionHolder {
        private readonly IDatabaseProvider _databaseProvider;
        private readonly string _connectionLabel;
        private readonly SQLiteAsyncConnectionExt _connection;

        protected SQLiteAsyncConnectionExt Connection
        {
            get
            {
                // The provider is asked on every access rather than cached, so each use gets
                // whatever it maps to the label at that moment.
                if (_databaseProvider != null)
                {
                    return _databaseProvider.GetConnectionByLabel(_connectionLabel);
                }
                return _connection;
            }
        }

        /// <summary>
        /// Synchronous connection exposed for callers that take its explicit lock around blocking
        /// work.
        /// </summary>
        protected SQLiteConnectionWithLock LockingConnection {
            get { return Connection.SynchronousConnection; }
        }
        
        /// <summary>
        /// The label defaults to the main connection label; neither argument may be null.
        /// </summary>
        internal SqliteConnectionHolder(IDatabaseProvider databaseProvider, string connectionLabel = DatabaseConnectionService.MainConnectionLabel) {
            SimpleContracts.RequiresNotNull(databaseProvider, "databaseProvider");
            SimpleContracts.RequiresNotNull(connectionLabel, "connectionLabel");
            _databaseProvider = databaseProvider;
            _connectionLabel = connectionLabel;
        }

        internal SqliteConnectionHolder(SQLiteAsyncConnectionExt connection) {
            SimpleContracts.RequiresNotNull(connection, "connection");
            _connection = connection;
        }
    }
}
