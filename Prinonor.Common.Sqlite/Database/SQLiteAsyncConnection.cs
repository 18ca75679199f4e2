/*
 * Runs operations of one SQLiteConnectionWithLock as tasks. Each insert, update, delete, query,
 * execute, create-table and drop-table method wraps its sqlite-net call in a delegate and hands it
 * to LockedAsync. LockedAsync runs the delegate on a thread-pool task while holding that
 * connection's lock, so calls from several threads take turns on the one connection. Mapping
 * lookups and Table<T> run at once on the caller's thread without the lock. The connection is
 * fixed at construction and checked with SimpleContracts.NotNull.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SQLite;

namespace Prinonor.Common.Sqlite.Database
{
    /// <summary>
    /// Asynchroner Zugriff auf genau die übergebene <see cref="SQLiteConnectionWithLock"/>: jede Operation läuft im
    /// Hintergrund unter dem Lock dieser Verbindung.
    /// </summary>
    public class SQLiteAsyncConnection
    {
        public SQLiteConnectionWithLock SynchronousConnection { get; }

        public SQLiteAsyncConnection(SQLiteConnectionWithLock connection)
        {
            SynchronousConnection = SimpleContracts.NotNull(connection);
        }

        public SQLiteConnectionWithLock GetConnection() => SynchronousConnection;

        /// <summary>
        /// TaskScheduler.Default keeps the work off any custom or UI scheduler the caller runs
        /// under, and DenyChildAttach stops tasks started inside the action from attaching to this
        /// one. With CancellationToken.None, a queued operation can't be cancelled. An exception
        /// from the action faults the returned task, and the using block still releases the lock.
        /// </summary>
        protected Task<T> LockedAsync<T>(Func<SQLiteConnectionWithLock, T> action)
        {
            return Task.Factory.StartNew(() =>
            {
                var connection = SynchronousConnection;
                // The wait for the lock happens on the worker thread, so the caller's thread never
                // blocks on it.
                using (connection.Lock())
                {
                    return action(connection);
                }
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        public TableMapping GetMapping<T>() => SynchronousConnection.GetMapping<T>();

        public TableMapping GetMapping(Type type) => SynchronousConnection.GetMapping(type);

        public AsyncTableQuery<T> Table<T>() where T : new()
        {
            return new AsyncTableQuery<T>(SynchronousConnection.Table<T>());
        }

        public Task<CreateTableResult> CreateTableAsync<T>(CreateFlags createFlags = CreateFlags.None) where T : new()
        {
            return LockedAsync(connection => connection.CreateTable<T>(createFlags));
        }

        public Task<CreateTablesResult> CreateTablesAsync(CreateFlags createFlags = CreateFlags.None, params Type[] types)
        {
            return LockedAsync(connection => connection.CreateTables(createFlags, types));
        }

        public Task<int> DropTableAsync<T>() where T : new()
        {
            return LockedAsync(connection => connection.DropTable<T>());
        }

        public Task<int> InsertAsync(object item)
        {
            return LockedAsync(connection => connection.Insert(item));
        }

        /// <summary>
        /// With runInTransaction true, sqlite-net inserts all items inside one transaction.
        /// </summary>
        public Task<int> InsertAllAsync(IEnumerable items, bool runInTransaction = true)
        {
            return LockedAsync(connection => connection.InsertAll(items, runInTransaction));
        }

        public Task<int> InsertOrReplaceAsync(object item)
        {
            return LockedAsync(connection => connection.InsertOrReplace(item));
        }

        public Task<int> UpdateAsync(object item)
        {
            return LockedAsync(connection => connection.Update(item));
        }

        public Task<int> DeleteAsync(object item)
        {
            return LockedAsync(connection => connection.Delete(item));
        }

        public Task<int> ExecuteAsync(string query, params object[] args)
        {
            return LockedAsync(connection => connection.Execute(query, args));
        }

        public Task<List<T>> QueryAsync<T>(string query, params object[] args) where T : new()
        {
            return LockedAsync(connection => connection.Query<T>(query, args));
        }

        public Task<T> ExecuteScalarAsync<T>(string query, params object[] args)
        {
            return LockedAsync(connection => connection.ExecuteScalar<T>(query, args));
        }
    }
}
