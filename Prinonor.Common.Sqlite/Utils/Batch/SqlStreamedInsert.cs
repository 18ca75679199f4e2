/*
 * Inserts entities in batches as multi-row insert statements. Pushed items are buffered until the
 * per-batch count, derived from the parameter limit and the column count, is reached. Flush then
 * builds a values list with one placeholder group per item and binds the column values of all
 * items in row order. InsertType selects either a plain insert or insert or replace, each with its
 * own column set. An optional handler receives failures instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Streaming;
using Prinonor.Common.Threading;
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
	public class SqlStreamedInsert<T> : IStreamedOperation<T>
	{
		/// <summary>
		/// Receives the exception and the buffered items of the failed batch; Flush clears that
		/// same list once the handler returns, so a handler that needs the items later must copy
		/// them.
		/// </summary>
		public delegate Task FlushErrorHandler(Exception ex, List<T> errorElements);

		private readonly SQLiteAsyncConnectionExt _connection;
		private readonly TableMapping _mapping;
		private readonly TableMapping.Column[] _columns;

		private readonly int _itemsPerBatch;
		private readonly int _parameterPerItem;

		private readonly List<T> _items;
		private readonly string _insertQuery;
		
		private readonly FlushErrorHandler _errorHandler;

		public SqlStreamedInsert(SQLiteAsyncConnectionExt connection, InsertType insertType, int maxParameterCount = 999, FlushErrorHandler errorHandler = null) : this(connection, insertType, 
			typeof(T), maxParameterCount, errorHandler)
		{
		}

		public SqlStreamedInsert(SQLiteAsyncConnectionExt connection, InsertType insertType, Type tableType, int maxParameterCount = 999,
			FlushErrorHandler errorHandler = null)
		{
			_connection = SimpleContracts.NotNull(connection);
			_mapping = connection.GetMapping(tableType);
			_columns = insertType == InsertType.Insert ? _mapping.InsertColumns : _mapping.InsertOrReplaceColumns;

			int colCount = _columns.Length;
			SimpleContracts.Requires(colCount > 0, $"Type {tableType.Name} has no colums to insert!");

			// For example, 999 parameters and 4 columns give 249 items per statement (996
			// parameters); one item is allowed even if a single row exceeds the limit.
			_itemsPerBatch = Math.Max(maxParameterCount/colCount, 1);
			_parameterPerItem = colCount;
			_items = new List<T>(_itemsPerBatch);
			_insertQuery = BuildInsertQuery(_mapping, _columns, insertType);

			_errorHandler = errorHandler;
		}

		private static string BuildInsertQuery(TableMapping mapping, TableMapping.Column[] columns,
			InsertType insertType)
		{
			string columnList = string.Join(",", columns.Select(c => c.Name));
			string insert = insertType == InsertType.Insert ? "insert" : "insert or replace";

			// Yields text such as "insert into T(a,b) values", to which the instance overload of
			// the same name appends the placeholder groups.
			return $"{insert} into {mapping.TableName}({columnList}) values";
		}

		private readonly System.Text.StringBuilder _builder = new System.Text.StringBuilder();
		public Task Push(T item)
		{
			_items.Add(item);
			if (_items.Count >= _itemsPerBatch)
			{
				return Flush();
			}

			return TaskCompat.CompletedTask;
		}

		public async Task Flush()
		{
			if (_items.Count == 0)
			{
				return;
			}
			
			
			string query = BuildInsertQuery();
			await ExecuteQuery(query).AnyContext();
			// Reached after success or after the error handler ran; without a handler, a failure
			// propagates and the items stay buffered.
			_items.Clear();
		}

		private string BuildInsertQuery()
		{
			//build one insert value block
			
			_builder.Length = 0;
			_builder.Append('(');

			// Inserts "?," once per column after the opening parenthesis; the trailing comma is
			// then cut, so 3 columns give the block "(?,?,?),".
			_builder.Insert(1, "?,", _parameterPerItem);
			_builder.Length--;

			_builder.Append("),");
			
			string placeholderBlock = _builder.ToString();
			
			//all items are the same size
			_builder.Length = 0;
			_builder.Insert(0, placeholderBlock, _items.Count);
			// The block is repeated once per buffered item, and the last comma is removed, so 2
			// items give "(?,?,?),(?,?,?)", matching the parameter array built from the same
			// items.
			_builder.Length--;
			string SQLPlaceholders = _builder.ToString();

			return _insertQuery + SQLPlaceholders;
		}

		private Task ExecuteQuery(string query)
		{
			return _errorHandler != null
				? ErrorCatchingQuery(query)
				: DirectExecuteQuery(query);
		}

		private Task DirectExecuteQuery(string query)
		{
			return _connection.ExecuteAsync(query, CreateParameterArray());
		}

		private async Task ErrorCatchingQuery(string query)
		{
			try
			{
				await DirectExecuteQuery(query).AnyContext();
			}
			catch (Exception ex)
			{
				await _errorHandler(ex, _items).AnyContext();
			}
		}


		private object[] CreateParameterArray()
		{
			// Row-major: all column values of the first item, then those of the next, in _columns
			// order, which is also the order of the column list in the query.
			var parameter = new object[_items.Count * _parameterPerItem];
			int index = 0;
			foreach (object p in
				_items.SelectMany(i => _columns.Select(c => c.GetValue(i))))
			{
				parameter[index] = p;
				index++;
			}

			return parameter;
		}
	}
}
