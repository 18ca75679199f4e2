/*
 * Adds the IStreamedEntityDeleter interface on top of the SQLite streamed batch delete and gives
 * it no behaviour of its own. Both constructors pass through to the base, one also taking the
 * table type, and both default the batch size to 999.
 */
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Utils.Batch;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    internal class SqlStreamedEntityDeleter<TI, Key> : SqlStreamedDelete<TI, Key>, IStreamedEntityDeleter<TI, Key>
        where TI : class
        where Key : IComparable, IComparable<Key>, IEquatable<Key>
    {
        public SqlStreamedEntityDeleter(SQLiteAsyncConnectionExt connection, int batchSize = 999) : base(connection, batchSize)
        {
        }

        public SqlStreamedEntityDeleter(SQLiteAsyncConnectionExt connection, Type tableType, int batchSize = 999) : base(connection, tableType, batchSize)
        {
        }
    }
}
