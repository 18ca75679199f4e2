/*
 * Repository for one entity type stored in a SQLite table: counts, fetches with limit and offset,
 * aggregate queries, and insert, update and delete for single entities and batches. Untyped
 * members taking object, IEnumerable or Expression cast their input and forward to the typed ones.
 * Batch writes go through RunLocked, which runs a loop on a pool thread under the connection lock,
 * sums affected rows and throws if the total differs from the entity count. Single writes use the
 * async connection and return false unless exactly one row changed. ProcessException turns
 * constraint and disk-full SQLite errors into dedicated exceptions, and table queries are rebuilt
 * from the current connection each time they are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Sqlite.Exceptions;
using Prinonor.EntityModel.Sqlite.Queries;
using Nito.AsyncEx;
using SQLite;
using SQLiteException = SQLite.SQLiteException;
using SQLite3 = SQLite.SQLite3;
using TableMapping = SQLite.TableMapping;

namespace Prinonor.EntityModel.Sqlite
{
    public class SqliteEntityRepository<TEntity> : SqliteConnectionHolder,
        IEntityRepository<TEntity>, IEntityRepository
        where TEntity : class, new()
    {
        /// <summary>
        /// Passed to Take when the caller gives no limit.
        /// </summary>
        public const int NoLimit = int.MaxValue;
        public const int NoOffset = 0;

        /// <summary>
        /// Built anew on each read from the current Connection and its mapping for TEntity, so no
        /// query state carries over between calls.
        /// </summary>
        private TableQueryExt<TEntity> TableQuery {
            get {
                TableMapping mapping = Connection.GetMapping<TEntity>();
                return new TableQueryExt<TEntity>(Connection.SynchronousConnection, mapping);
            }
        }

        private AsyncTableQueryExt<TEntity> AsyncTableQuery
        {
            // Async wrapper around a fresh synchronous table query, built the same way on each
            // read.
            get { return new AsyncTableQueryExt<TEntity>(TableQuery); }
        }

        public SqliteEntityRepository(IDatabaseProvider databaseProvider, string connectionLabel = DatabaseConnectionService.MainConnectionLabel) : base(databaseProvider, connectionLabel) {}

        public SqliteEntityRepository(SQLiteAsyncConnectionExt connection) : base(connection) {}

        #region Not using EntityQuery

        /// <summary>
        /// Untyped predicate path: the synchronous count runs on a pool thread while the connection
        /// lock is held.
        /// </summary>
        public Task<int> Count(Expression predicate)
        {
            return Task.Factory.StartNew(() =>
            {
                using (LockingConnection.Lock())
                {
                    return TableQuery.Where(predicate).Count();    
                }
            });
        }

        public Task<IList> Fetch(Expression predicate) {
            return Fetch(predicate, NoLimit);
        }

        public Task<IList> Fetch(Expression predicate, int limit) {
            return Fetch(predicate, limit, NoOffset);
        }

        public Task<IList> Fetch(Expression predicate, int limit, int offset) {
            return Fetch(predicate, limit, offset, CancellationToken.None);
        }

        public Task<IList> Fetch(Expression predicate, CancellationToken cancellationToken) {
            return Fetch(predicate, NoLimit, cancellationToken);
        }

        public Task<IList> Fetch(Expression predicate, int limit, CancellationToken cancellationToken) {
            return Fetch(predicate, limit, NoOffset, cancellationToken);
        }

        /// <summary>
        /// Limit and offset go through Take and Skip on a freshly built async query.
        /// </summary>
        public async Task<IList> Fetch(Expression predicate, int limit, int offset, CancellationToken cancellationToken) {
            return await AsyncTableQuery.Where(predicate).Take(limit).Skip(offset).ToListAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        public Task<object> FetchOne(Expression predicate) {
            return FetchOne(predicate, CancellationToken.None);
        }

        public async Task<object> FetchOne(Expression predicate, CancellationToken cancellationToken) {
            // Asks for at most one row and yields null when nothing matches.
            IList elements = await Fetch(predicate, 1, cancellationToken).AnyContext();
            return elements.Count > 0 ? elements[0] : null;
        }

        #endregion

        #region Fetching

        /// <summary>
        /// Explicit interface member handing out the same kind of aggregate query as the public
        /// AggregateQuery property.
        /// </summary>
        IEntityAggregateQuery IEntityFetching.AggregateQuery
        {
            get { return new SqliteAggregateEntityQuery<TEntity>(TableQuery); }
        }

        #endregion

        #region Inserting

        public Task<bool> Insert(object entity) {
            return Insert(entity, CancellationToken.None);
        }

        public Task<IList> Insert(IEnumerable entities) {
            return Insert(entities, CancellationToken.None);
        }

        public async Task<bool> Insert(object entity, CancellationToken cancellationToken) {
            // The single entity goes through the batch path, which returns the whole list on
            // success and throws on a row-count mismatch, so this yields true or fails; it does
            // not return false.
            return (await Insert(new[] { entity }, cancellationToken).AnyContext()).Count == 1;
        }

        public async Task<IList> Insert(IEnumerable entities, CancellationToken cancellationToken) {
            // Cast is lazy, so an element that is not a TEntity throws InvalidCastException when
            // the typed overload calls ToList, before any row is written.
            var castedEntities = entities.Cast<TEntity>();
            // ToList produces a List<TEntity>, which also satisfies the non-generic IList return
            // type.
            return (await Insert(castedEntities, cancellationToken).AnyContext()).ToList();
        }

        #endregion

        #region Updating

        public Task<bool> Update(object entity) {
            return Update(entity, CancellationToken.None);
        }

        public Task<IList> Update(IEnumerable entities) {
            return Update(entities, CancellationToken.None);
        }

        public async Task<bool> Update(object entity, CancellationToken cancellationToken) {
            return (await Update(new[] {entity}, cancellationToken).AnyContext()).Count == 1;
        }

        public async Task<IList> Update(IEnumerable entities, CancellationToken cancellationToken) {
            var castedEntities = entities.Cast<TEntity>();
            return (await Update(castedEntities, cancellationToken).AnyContext()).ToList();
        }

        #endregion

        #region Deleting

        public Task<bool> Delete(object entity) {
            return Delete(entity, CancellationToken.None);
        }

        public Task<IList> Delete(IEnumerable entities) {
            return Delete(entities, CancellationToken.None);
        }

        public async Task<bool> Delete(object entity, CancellationToken cancellationToken) {
            return (await Delete(new[]{entity}, cancellationToken).AnyContext()).Count == 1;
        }

        public async Task<IList> Delete(IEnumerable entities, CancellationToken cancellationToken) {
            var castedEntities = entities.Cast<TEntity>();
            return (await Delete(castedEntities, cancellationToken).AnyContext()).ToList();
        }

        #endregion

        #region EntityQuery

        public IEntityQuery<TEntity> Query
        {
            // Each read gives a new query rooted at the whole table, so queries obtained
            // separately do not affect each other.
            get { return new SqliteEntityQuery<TEntity>(AsyncTableQuery); }
        }

        public IEntityAggregateQuery<TEntity> AggregateQuery
        {
            get { return new SqliteAggregateEntityQuery<TEntity>(TableQuery); }
        }

        #endregion

        #region Count()

        public Task<int> Count() {
            return AsyncTableQuery.CountAsync();
        }

        public Task<int> Count(Expression<Func<TEntity, bool>> predicate) {
            return AsyncTableQuery.Where(predicate).CountAsync();
        }

        #endregion

        #region Fetch(...)

        public Task<IList<TEntity>> Fetch(Expression<Func<TEntity, bool>> predicate) {
            return Fetch(predicate, NoLimit);
        }

        public Task<IList<TEntity>> Fetch(Expression<Func<TEntity, bool>> predicate, int limit) {
            return Fetch(predicate, limit, NoOffset);
        }

        public Task<IList<TEntity>> Fetch(Expression<Func<TEntity, bool>> predicate, int limit, int offset) {
            return Fetch(predicate, limit, offset, CancellationToken.None);
        }

        public Task<IList<TEntity>> Fetch(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken) {
            return Fetch(predicate, NoLimit, cancellationToken);
        }

        public Task<IList<TEntity>> Fetch(Expression<Func<TEntity, bool>> predicate, int limit, CancellationToken cancellationToken) {
            return Fetch(predicate, limit, NoOffset, cancellationToken);
        }

        public async Task<IList<TEntity>> Fetch(Expression<Func<TEntity, bool>> predicate, int limit, int offset,
            CancellationToken cancellationToken) {
            // Fails fast before any query is built if cancellation was already requested.
            cancellationToken.ThrowIfCancellationRequested();
            return await AsyncTableQuery.Where(predicate).Take(limit).Skip(offset).ToListAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        #endregion

        #region FetchOne(...)

        public Task<TEntity> FetchOne(Expression<Func<TEntity, bool>> predicate) {
            return FetchOne(predicate, CancellationToken.None);
        }

        public async Task<TEntity> FetchOne(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken) {
            // FirstOrDefault gives null when no row matches.
            return (await Fetch(predicate, 1, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).FirstOrDefault();
        }

        #endregion

        #region Insert(...)

        public Task<IList<TEntity>> Insert(IEnumerable<TEntity> entities) {
            return Insert(entities, CancellationToken.None);
        }

        public Task<bool> Insert(TEntity entity) {
            return Insert(entity, CancellationToken.None);
        }

        public async Task<IList<TEntity>> Insert(IEnumerable<TEntity> entities, CancellationToken cancellationToken) {
            // The source is enumerated once, so the loop and the later row-count check see the
            // same items.
            var entitiesList = entities.ToList();
            int rowsAffected = 0;
            // Every insert in the batch runs inside one locked block, so other users of the lock
            // cannot interleave; an exception or cancellation partway stops the loop and skips the
            // count check, leaving earlier inserts as they are.
            await RunLocked((con) =>
                                {
                                    foreach (var entity in entitiesList)
                                    {
                                        // Checked before each entity, so cancellation stops the
                                        // batch between rows rather than mid-row.
                                        cancellationToken.ThrowIfCancellationRequested();
                                        rowsAffected += con.Insert(entity);
                                    }
                                }, cancellationToken).AnyContext();
            // For example, three entities where one insert reports 0 rows gives 2, which is not 3,
            // so this throws even though two rows were written.
            if (rowsAffected != entitiesList.Count) {
                throw new InvalidOperationException(string.Format(
                    "Inserting {0} objects of type {1} resulted in only {2} affected rows",
                    entitiesList.Count, typeof(TEntity).Name, rowsAffected));
            }
            return entitiesList;
        }

        /// <summary>
        /// Single-entity path uses the async connection directly instead of the locked batch loop;
        /// a result other than one row becomes false.
        /// </summary>
        public async Task<bool> Insert(TEntity entity, CancellationToken cancellationToken) {
            try {
                if (await Connection.InsertAsync(entity).ConfigureAwait(false) != 1) {
                    return false;
                }
                return true;
            }
            catch (SQLiteException ex) {
                // SQLite errors are translated; any other exception propagates unchanged.
                throw ProcessException(ex);
            }
        }

        #endregion

        #region Update(...)

        public Task<IList<TEntity>> Update(IEnumerable<TEntity> entities) {
            return Update(entities, CancellationToken.None);
        }

        public Task<bool> Update(TEntity entity) {
            return Update(entity, CancellationToken.None);
        }

        public async Task<IList<TEntity>> Update(IEnumerable<TEntity> entities, CancellationToken cancellationToken) {
            var entitiesList = entities.ToList();
            int rowsAffected = 0;
            // Same locked loop as the batch insert, summing the rows each update reports.
            await RunLocked((con) =>
                             {
                                 foreach (var entity in entitiesList)
                                 {
                                     cancellationToken.ThrowIfCancellationRequested();
                                     rowsAffected += con.Update(entity);
                                 }

                             }, cancellationToken).AnyContext();

            // An entity whose key matches no row updates 0 rows and makes the totals differ, so
            // the whole call throws.
            if (rowsAffected != entitiesList.Count) {
                throw new InvalidOperationException(string.Format(
                    "Updating {0} objects of type {1} resulted in only {2} affected rows",
                    entitiesList.Count, typeof(TEntity).Name, rowsAffected));
            }
            return entitiesList;
        }

        public async Task<bool> Update(TEntity entity, CancellationToken cancellationToken) {
            try {
                // False when the update touched no row or more than one.
                if (await Connection.UpdateAsync(entity).AnyContext() != 1) {
                    return false;
                }
                return true;
            }
            catch (SQLiteException ex) {
                throw ProcessException(ex);
            }
        }

        #endregion

        #region Delete(...)

        public Task<int> Delete(Expression<Func<TEntity, bool>> predicate) {
            return Delete(predicate, CancellationToken.None);
        }

        public Task<IList<TEntity>> Delete(IEnumerable<TEntity> entities) {
            return Delete(entities, CancellationToken.None);
        }

        public Task<bool> Delete(TEntity entity) {
            return Delete(entity, CancellationToken.None);
        }

        public Task<int> Delete(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken) {
            // Deletes every matching row through the async query and returns what that delete
            // reports; the entity list is never loaded.
            return AsyncTableQuery.Delete(predicate);
        }

        public async Task<IList<TEntity>> Delete(IEnumerable<TEntity> entities, CancellationToken cancellationToken) {
            var entitiesList = entities.ToList();
            int rowsAffected = 0;

            // Same locked loop as the batch insert and update, summing the rows each delete
            // reports.
            await RunLocked((con) =>
                             {
                                 foreach (var entity in entitiesList)
                                 {
                                     cancellationToken.ThrowIfCancellationRequested();
                                     rowsAffected += con.Delete(entity);
                                 }
                             }, cancellationToken).AnyContext();

            // Thrown when at least one entity matched no row, for example when it was already
            // deleted.
            if (rowsAffected != entitiesList.Count) {
                throw new InvalidOperationException(string.Format(
                    "Failed to delete all {0} entities of type {1}", entitiesList.Count, typeof(TEntity)));
            }
            return entitiesList;
        }

        public async Task<bool> Delete(TEntity entity, CancellationToken cancellationToken) {
            try {
                // False when no row was deleted for this entity.
                if (await Connection.DeleteAsync(entity).AnyContext() != 1) {
                    return false;
                }
                return true;
            }
            catch (SQLiteException ex) {
                throw ProcessException(ex);
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// A Constraint result of any kind becomes UniqueConstraintViolationException and Full
        /// becomes DiskFullException; any other SQLite error is returned unchanged for the caller
        /// to throw.
        /// </summary>
        private static Exception ProcessException(SQLiteException ex) {
            if (ex.Result == SQLite3.Result.Constraint) {
                return new UniqueConstraintViolationException("Unable to insert an entity, constraints failed!", ex);
            }
            if (ex.Result == SQLite3.Result.Full) {
                return new DiskFullException("A sqlite operation failed because the disk is full!", ex);
            }
            return ex;
        }

        /// <summary>
        /// Runs the action on a pool thread while holding the synchronous connection's lock. A
        /// token cancelled before the task starts skips the action entirely, and SQLite errors
        /// raised inside surface through the await and are translated.
        /// </summary>
        private async Task RunLocked(Action<SQLiteConnectionWithLock> lockedAction, CancellationToken cancellationToken) {
            try {
                await Task.Run(() => {
                    // LockingConnection is read once so the lock and the action use the same
                    // connection instance even when a provider supplies it.
                    var connection = LockingConnection;
                    using (connection.Lock()) {
                        lockedAction(connection);
                    }
                }, cancellationToken).AnyContext();

            }
            catch (SQLiteException ex) {
                throw ProcessException(ex);
            }
        }

        #endregion

    }
}
