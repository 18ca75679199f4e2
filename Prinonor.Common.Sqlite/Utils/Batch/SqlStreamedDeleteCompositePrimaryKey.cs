/*
 * Deletes rows of a table whose primary key spans several columns, in batches. Each pushed entity
 * adds one value per key column to a flat parameter list. Once the item count reaches the batch
 * size, Flush sends one statement whose where clause ORs one AND-group per item. Call Flush at the
 * end to write a partial batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Streaming;
using Prinonor.Common.Threading;
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
	public class SqlStreamedDeleteCompositePrimaryKey<T> : IStreamedOperation<T>
	{
		private readonly SQLiteAsyncConnectionExt _connection;
		private readonly int _batchSize;
		private readonly List<TableMapping.Column> _primaryKeys;
		private readonly string _deleteQuery;
		private readonly List<object> _parameter;

		private int _itemCount;

		public SqlStreamedDeleteCompositePrimaryKey(SQLiteAsyncConnectionExt connection, int maxParameterCount = 999) : this(connection,
			typeof(T), maxParameterCount)
		{
		}

		public SqlStreamedDeleteCompositePrimaryKey(SQLiteAsyncConnectionExt connection, Type tableType, int maxParameterCount = 999)
		{
			_connection = SimpleContracts.NotNull(connection);
			TableMapping tableMapping = connection.GetMapping(tableType);

			_primaryKeys = tableMapping.Columns.Where(c => c.IsPK).ToList();

			SimpleContracts.Requires(_primaryKeys.Count>1, $"Need multiple Primary Keys!");

			// Batch size counts items, not parameters: 999 parameters with 2 key columns give 499
			// items per statement (998 parameters), and at least one item is allowed even if the
			// key has more columns than the limit.
			_batchSize = Math.Max(maxParameterCount/_primaryKeys.Count, 1);
			_deleteQuery = BuildDeleteQuery(tableMapping);
			_parameter = new List<object>(_batchSize*_primaryKeys.Count);
		}

		private static string BuildDeleteQuery(TableMapping mapping)
		{
			return $"delete from {mapping.TableName} where ";
		}


		private readonly System.Text.StringBuilder _builder = new System.Text.StringBuilder();

		public Task Push(T item)
		{
			// Values are appended in _primaryKeys order, the same order in which Flush writes the
			// column=? terms, so each value binds to its own column.
			_parameter.AddRange(
				_primaryKeys.Select(c => c.GetValue(item))
				);
			_itemCount++;
			if (_itemCount >= _batchSize)
			{
				return Flush();
			}

			return TaskCompat.CompletedTask;
		}

		public async Task Flush()
		{
			if (_itemCount == 0)
			{
				return;
			}

			_builder.Length = 0;
			_builder.Append('(');
			foreach (TableMapping.Column column in _primaryKeys)
			{
				_builder.Append(column.Name).Append("=? and ");
			}
			// Cuts the trailing " and " (5 characters), so key columns a and b give "(a=? and
			// b=?)or".
			_builder.Length -= 5;
			_builder.Append(")or");
			
			string placeholderBlock = _builder.ToString();
			
			_builder.Length = 0;
			_builder.Insert(0, placeholderBlock, _itemCount);
			// Repeating the block once per item and cutting the final "or" gives, for 2 items,
			// "(a=? and b=?)or(a=? and b=?)".
			_builder.Length -=2;
			string SQLPlaceholders = _builder.ToString();
			
			string query = _deleteQuery + SQLPlaceholders;
			await _connection.ExecuteAsync(query, _parameter.ToArray()).AnyContext();
			_parameter.Clear();
			// Both the parameters and the item count are reset only after a successful execute.
			_itemCount = 0;
		}
	}
}
