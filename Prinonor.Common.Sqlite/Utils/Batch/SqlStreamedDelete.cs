/*
 * Deletes rows by primary key in batches. Keys arrive one at a time, either read from an entity
 * through the table mapping or given directly, and collect in a buffer. When the buffer reaches
 * the batch size, one parameterized "delete ... where pk in (...)" statement runs. Callers must
 * call Flush after the last push so that a partial batch is also written.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Streaming;
using Prinonor.Common.Threading;
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
	public class SqlStreamedDelete<T, Key> : IStreamedOperation<T>, IKeyStreamedOperation<Key>
	{
		private readonly SQLiteAsyncConnectionExt _connection;
		private readonly TableMapping _mapping;
		private readonly int _batchSize;
		private readonly string _deleteQuery;
		private readonly List<object> _items;

		public SqlStreamedDelete(SQLiteAsyncConnectionExt connection, int batchSize = 999) : this(connection,
			typeof(T), batchSize)
		{
		}

		public SqlStreamedDelete(SQLiteAsyncConnectionExt connection, Type tableType, int batchSize = 999)
		{
			_connection = SimpleContracts.NotNull(connection);
			_mapping = connection.GetMapping(tableType);

			// Every statement filters on the primary key column, so a table mapping without one is
			// refused here.
			SimpleContracts.RequiresNotNull(_mapping.PK, "Primary Key");

			_batchSize = batchSize;
			_deleteQuery = BuildDeleteQuery(_mapping);
			_items = new List<object>(batchSize);
		}

		private static string BuildDeleteQuery(TableMapping mapping)
		{
			return $"delete from {mapping.TableName} where {mapping.PK.Name} in (";
		}


		private readonly System.Text.StringBuilder _builder = new System.Text.StringBuilder();
		public Task Push(T item)
		{
			return PushKeyInternal(_mapping.PK.GetValue(item));
		}
		
		public Task PushKey(Key itemKey)
		{
			return PushKeyInternal(itemKey);
		}

		private Task PushKeyInternal(object key)
		{
			_items.Add(key);
			if (_items.Count >= _batchSize)
			{
				return Flush();
			}

			return TaskCompat.CompletedTask;
		}

		public async Task Flush()
		{
			int itemCount = _items.Count;
			if (itemCount == 0)
			{
				return;
			}

			_builder.Length = 0;
			// Inserts one "?," per buffered key and then cuts the last comma, so 3 keys give
			// "?,?,?)" and the query "delete from T where Id in (?,?,?)"; itemCount is at least 1
			// here, so the trim stays in range.
			_builder.Insert(0, "?,", itemCount);
			_builder.Length--;
			_builder.Append(')');
			string SQLPlaceholders = _builder.ToString();
			
			string query = _deleteQuery + SQLPlaceholders;
			await _connection.ExecuteAsync(query, _items.ToArray()).AnyContext();
			// Runs only after the statement succeeds; if it throws, the keys stay buffered and are
			// sent again by the next Flush.
			_items.Clear();
		}
	}
}
