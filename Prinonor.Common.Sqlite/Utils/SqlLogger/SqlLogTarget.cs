/*
 * Writes log entries to a database without blocking the caller. Log starts an asynchronous write
 * and does not await it. Each write asks the supplied function for a connection. While no
 * connection is available, entries wait in a bounded queue, which is drained oldest first before
 * the next entry is inserted. Entries below the minimum severity are ignored.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using System.Collections.Concurrent;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Utils.SqlLogger
{
	public sealed class SqlLogTarget : ILogTarget
	{
		public const uint DefaultMaxBufferSize = 100;


		private readonly Func<Task<SQLiteAsyncConnection>> _connectionFunction;
		private readonly Func<LogEntry, object> _logEntryCreationFunction;
		private readonly Severity _minSeverity;
		private readonly uint _maxBufferSize;

		private readonly ConcurrentQueue<LogEntry> _buffer = new ConcurrentQueue<LogEntry>();

		public SqlLogTarget(
			Func<Task<SQLiteAsyncConnection>> connectionFunction,
			Func<LogEntry, object> logEntryCreationFunction = null,
			Severity minSeverity = Severity.Info,
			uint maxBufferSize = DefaultMaxBufferSize)
		{
			_connectionFunction = SimpleContracts.NotNull(connectionFunction);
			// By default, SqlLogEntry rows are stored; a custom function may return another mapped
			// row type.
			_logEntryCreationFunction = logEntryCreationFunction ?? (e => new SqlLogEntry(e));

			_minSeverity = minSeverity;
			_maxBufferSize = maxBufferSize;
		}

		public void Log(LogEntry entry)
		{
			LogAsync(entry).FireAndForget();
		}

		private async Task LogAsync(LogEntry entry)
		{
			if (IsLogMethod(entry) || entry.Severity < _minSeverity)
			{
				return;
			}

			try
			{
				await DoLog(entry).AnyContext();
			}
			catch (Exception ex)
			{
				Logger.Error("Could not save log entry in Database! " + ex);
			}
		}

		private static bool IsLogMethod(LogEntry entry)
		{
			// Recognizes messages that this class logs itself from LogAsync and LimitQueueSize, so
			// reporting a failure does not trigger another database write.
			return (entry.Caller == nameof(LogAsync) || entry.Caller == nameof(LimitQueueSize)) && entry.Path.EndsWith(nameof(SqlLogTarget) + ".cs");
		}

		private async Task DoLog(LogEntry entry)
		{
			SQLiteAsyncConnection connection = await _connectionFunction().AnyContext();
			if (connection == null)
			{
				_buffer.Enqueue(entry);
				LimitQueueSize();
				return;
			}

			// Buffered entries are written first, so rows keep their arrival order.
			while (_buffer.TryDequeue(out LogEntry bufferedEntry))
			{
				await connection.InsertAsync(_logEntryCreationFunction(bufferedEntry)).AnyContext();
			}

			await connection.InsertAsync(_logEntryCreationFunction(entry)).AnyContext();
		}

		private void LimitQueueSize()
		{
			if (_buffer.Count <= _maxBufferSize)
			{
				return;
			}
			Logger.Warning("Keine Connection zum Loggen vorhanden und Nachrichtenpuffer übergelaufen! Datenbankkonnektivität überprüfen oder die Puffergröße erhöhen.");
			// Drops the oldest entries until the count is back at the limit; with a limit of 100
			// and 101 entries queued, one is removed.
			while (_buffer.Count > _maxBufferSize && _buffer.TryDequeue(out LogEntry _))
			{
			}
		}
	}
}
