/*
 * Keeps a registry of open SQLite connections keyed by label, each paired with the schema manager
 * applied to it, all under one lock; a null label resolves to MAIN. SetupConnection builds the
 * file path from the configuration, then opens and registers the connection and raises
 * ConnectionSetup. ApplySchema must follow on a label that is already set up, and it recreates or
 * updates the schema depending on ForceSchemaRecreation. CloseConnection removes the entry and
 * closes the connection, and lookups return null for unknown labels while ApplySchema and
 * CloseConnection throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Events;
using Prinonor.Common.Sqlite.Schema;
using SQLite;

namespace Prinonor.Common.Sqlite.Services
{
    public class DatabaseConnectionService : IDatabaseConnectionService
    {
        public const string MainConnectionLabel = "MAIN";

        private readonly IDatabaseConfiguration _databaseConfiguration;

        /// <summary>
        /// Indicates if the schema in the database should be recreated on startup, if it was already setup before.
        /// <br />
        /// Default <c>false</c>.
        /// </summary>
        public bool ForceSchemaRecreation { get; set; }       
        /// <summary>
        /// Indicates if DateTime should be stored as ticks.
        /// <br />
        /// Default <c>true</c>.
        /// </summary>
        public bool StoreDateTimeAsTicks { get; set; } = true;
        /// <summary>
        /// Indicated in which mode this connection should be opened.
        /// <br />
        /// Default is <see cref="SQLiteOpenFlags.ReadWrite"/> and <see cref="SQLiteOpenFlags.Create"/>.
        /// </summary>
        public SQLiteOpenFlags OpenFlags { get; set; } = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create;

        /// <summary>
        /// Schema stays null until ApplySchema runs for the label. It isn't readonly because it is
        /// set after the connection is registered.
        /// </summary>
        private class ConnectionEntry
        {
            public readonly SQLiteAsyncConnectionExt Connection;
            public ISchemaManager Schema;

            public ConnectionEntry(SQLiteAsyncConnectionExt connection)
            {
                Connection = connection;
            }
        }
        /// <summary>
        /// Every read and write of this dictionary happens under _connectionsLock.
        /// </summary>
        private readonly IDictionary<string, ConnectionEntry> _connections = new Dictionary<string, ConnectionEntry>();
        private readonly object _connectionsLock = new object();

        public DatabaseConnectionService(IDatabaseConfiguration databaseConfiguration)
        {
            SimpleContracts.RequiresNotNull(databaseConfiguration, nameof(databaseConfiguration));

            _databaseConfiguration = databaseConfiguration;
        }

        public SQLiteAsyncConnectionExt MainConnection => GetConnectionByLabel(MainConnectionLabel);

        public SQLiteAsyncConnectionExt GetConnectionByLabel(string connectionLabel)
        {
            return GetConnectionEntryByLabel(connectionLabel)?.Connection;
        }

        public string GetLabelForConnection(SQLiteAsyncConnectionExt connection)
        {
            lock (_connectionsLock)
            {
                foreach (var pair in _connections)
                {
                    // Connections are compared by reference, so only the registered instance
                    // matches. Any other connection yields null.
                    if (pair.Value.Connection == connection)
                    {
                        return pair.Key;
                    }
                }
                return null;
            } 
        }

        public ISchemaManager GetSchemaManager(string connectionLabel = null)
        {
            return GetConnectionEntryByLabel(connectionLabel)?.Schema;
        }

        private ConnectionEntry GetConnectionEntryByLabel(string connectionLabel)
        {
            // The label is resolved before locking, so GetSchemaManager() with no label refers to
            // MAIN.
            connectionLabel = ResolveConnectionLabel(connectionLabel);

            lock (_connectionsLock)
            {
                _connections.TryGetValue(connectionLabel, out ConnectionEntry value);
                return value;
            }
        }

        public event EventHandler<ConnectionEventArgs> ConnectionSetup;

        public SQLiteAsyncConnectionExt SetupConnection(string connectionLabel = null)
        {
            connectionLabel = ResolveConnectionLabel(connectionLabel);
            var databasePath = BuildConnectionString(connectionLabel);

            SQLiteAsyncConnectionExt connection;
            lock (_connectionsLock)
            {
                // The duplicate check and the insert share one lock, so two concurrent calls for
                // the same label can't both register a connection.
                if (_connections.ContainsKey(connectionLabel))
                {
                    throw new InvalidOperationException($"A connection with label {connectionLabel} has already been setup");
                }

                connection = CreateSqliteConnection(databasePath);
                _connections[connectionLabel] = new ConnectionEntry(connection);
            }

            // The event is raised after the lock is released, so handlers don't run while holding
            // it.
            ConnectionSetup?.Invoke(this, new ConnectionEventArgs(connection));

            return connection;
        }

        public void CloseConnection(string connectionLabel = null)
        {
            connectionLabel = ResolveConnectionLabel(connectionLabel);

            SQLiteAsyncConnectionExt connection;
            lock (_connectionsLock)
            {
                // GetConnectionByLabel takes the same lock again. C# locks are reentrant on one
                // thread, so this doesn't block.
                connection = GetConnectionByLabel(connectionLabel);
                if (connection == null)
                {
                    throw new InvalidOperationException($"There is no connection with label {connectionLabel}");
                }

                _connections.Remove(connectionLabel);
            }
            // The entry is removed before closing, so the label can be set up again even if
            // closing fails.
            TryCloseConnection(connection);
        }

        private void TryCloseConnection(SQLiteAsyncConnectionExt asyncConnection)
        {
            try
            {
                ((SQLiteConnection)asyncConnection.SynchronousConnection).Close();
            }
            catch (Exception ex)
            {
                // Close failures are logged and swallowed, so the caller sees no exception.
                Logger.Warning("Could not close Database Connection! " + ex);
            }
        }

        private string BuildConnectionString(string connectionLabel)
        {
            var folderPath = _databaseConfiguration.DatabaseBasePath;
            var filename = _databaseConfiguration.DatabaseFilename(connectionLabel);

            // The result is a file path: base path "/data" and file name "main.db" give
            // "/data/main.db". A rooted file name replaces the base path entirely, as Path.Combine
            // does.
            var connectionString = Path.Combine(folderPath, filename);

            return connectionString;
        }

        public Task ApplySchema(ISchemaManager schema, string connectionLabel = null)
        {
            connectionLabel = ResolveConnectionLabel(connectionLabel);
            ConnectionEntry entry;
            lock (_connectionsLock)
            {
                entry = GetConnectionEntryByLabel(connectionLabel);
                if (entry == null)
                {
                    throw new InvalidOperationException($"There is no connection with label {connectionLabel}");
                }
            }

            // The schema is stored before it is applied, so GetSchemaManager returns it even if
            // applying fails.
            entry.Schema = schema;

            return ApplySchema(schema, entry.Connection);
        }

        private Task ApplySchema(ISchemaManager schema, SQLiteAsyncConnectionExt connection)
        {
            // Recreate drops and rebuilds the tables, discarding their contents. Update keeps
            // existing data and only creates or migrates.
            if (ForceSchemaRecreation)
            {
                return schema.Recreate(connection);
            }

            return schema.Update(connection);
        }

        private static string ResolveConnectionLabel(string connectionLabel)
        {
            return connectionLabel ?? MainConnectionLabel;
        }

        protected virtual SQLiteAsyncConnectionExt CreateSqliteConnection(string databasePath)
        {
            // OpenFlags and StoreDateTimeAsTicks are read here, so changing them affects only
            // connections set up afterwards. The method is virtual so subclasses can build
            // connections differently.
            var connection = new SQLiteAsyncConnectionExt(new SQLiteConnectionWithLock(new SQLiteConnectionString(
                databasePath
                , OpenFlags
                , StoreDateTimeAsTicks
                , null)
                ));

            return connection;
        }
    }
}
