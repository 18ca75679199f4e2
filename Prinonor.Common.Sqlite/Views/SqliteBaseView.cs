/*
 * Base for SQLite views whose definition subclasses supply as SQL text. Create first obtains the
 * content, then drops any view with the same name and creates it again, optionally as TEMP. Drop
 * uses IF EXISTS, so it completes without error when no such view exists.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Views
{
	public abstract class SqliteBaseView : ISqliteView
	{
		private readonly bool _tempView;
		public abstract string Name { get; }
		protected abstract Task<string> Content(SQLiteAsyncConnectionExt connection);

		protected SqliteBaseView(bool tempView = false)
		{
			_tempView = tempView;
		}

		public async Task Create(SQLiteAsyncConnectionExt connection)
		{
			string content = await Content(connection).AnyContext();
			string temp = _tempView ? "TEMP" : string.Empty;
			string viewQuery = "CREATE " + temp + " VIEW " + Name + " AS " + content + ";";
			await Drop(connection).AnyContext();
			await connection.ExecuteAsync(viewQuery).AnyContext();
		}

		public Task Drop(SQLiteAsyncConnectionExt connection)
		{
			string query = "DROP VIEW IF EXISTS " + Name + ";";

			return connection.ExecuteAsync(query);
		}
	}
}
