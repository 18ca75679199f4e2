/*
 * Event data carrying one async connection; ConnectionSetup in IDatabaseConnectionService uses
 * this type.
 */
using System;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Events
{
    public class ConnectionEventArgs : EventArgs
    {
        public SQLiteAsyncConnectionExt Connection { get; }

        public ConnectionEventArgs(SQLiteAsyncConnectionExt connection)
        {
            Connection = connection;
        }
    }
}
