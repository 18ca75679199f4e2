/*
 * Adds a synchronous check for whether the table mapped to a type exists, by looking up its mapped
 * name in sqlite_master.
 */
using System;
using SQLite;

namespace Prinonor.Common.Sqlite.Database
{
    /// <summary>
    /// Die asynchrone Verbindung, mit der Prinonor arbeitet.
    /// </summary>
    public class SQLiteAsyncConnectionExt : SQLiteAsyncConnection
    {
        public SQLiteAsyncConnectionExt(SQLiteConnectionWithLock connection) : base(connection)
        {
        }

        public bool TableExists(Type type)
        {
            var tableName = GetMapping(type).TableName;
            // Unlike the task-based methods, this blocks the calling thread until the lock is
            // free; no matching row yields null, hence false.
            using (SynchronousConnection.Lock())
            {
                return SynchronousConnection.ExecuteScalar<string>(
                    "SELECT name FROM sqlite_master WHERE type='table' AND name=?", tableName) != null;
            }
        }
    }
}
