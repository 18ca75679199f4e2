/*
 * Extends IDatabaseProvider with the life cycle of labelled connections: setting them up and
 * closing them, finding a connection's label, getting the schema manager for a label and applying
 * a schema. Subscribers to ConnectionSetup receive a connection wrapped in ConnectionEventArgs.
 * Every label parameter is optional and defaults to null.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Events;
using Prinonor.Common.Sqlite.Schema;

namespace Prinonor.Common.Sqlite.Services
{
    /// <summary>
    /// Sets up, labels, migrates and closes the database connections.
    /// </summary>
    public interface IDatabaseConnectionService : IDatabaseProvider
    {
        event EventHandler<ConnectionEventArgs> ConnectionSetup;

        string GetLabelForConnection(SQLiteAsyncConnectionExt connection);

        ISchemaManager GetSchemaManager(string connectionLabel = null);

        SQLiteAsyncConnectionExt SetupConnection(string connectionLabel = null);

        void CloseConnection(string connectionLabel = null);

        Task ApplySchema(ISchemaManager schema, string connectionLabel = null);
    }
}
