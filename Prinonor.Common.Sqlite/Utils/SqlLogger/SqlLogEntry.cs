/*
 * Row type for log messages stored in SQLite; it copies the fields of a LogEntry and adds an
 * auto-incremented key.
 */
using System;
using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils.SqlLogger
{
	[Preserve(AllMembers = true)]
	public class SqlLogEntry
	{
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		public string Message { get; set; }
		public Severity Severity { get; set; }
		public DateTime Timestamp { get; set; }
		public string Caller { get; set; }
		public int LineNumber { get; set; }
		public string Path { get; set; }

		/// <summary>
		/// The parameterless constructor lets the ORM create instances when it reads rows.
		/// </summary>
		public SqlLogEntry()
		{
		}

		public SqlLogEntry(LogEntry logEntry)
		{
			Message = logEntry.Message;
			Severity = logEntry.Severity;
			Timestamp = logEntry.Timestamp;
			Caller = logEntry.Caller;
			LineNumber = logEntry.LineNumber;
			Path = logEntry.Path;
		}
	}
}
