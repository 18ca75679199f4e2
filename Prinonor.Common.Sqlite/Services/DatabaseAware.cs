/*
 * Base for classes that work against the database: it keeps the given provider, rejecting null,
 * and reads both the async and synchronous main connection from it on every access instead of
 * caching them.
 */
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Services
{
	public abstract class DatabaseAware
	{
		public IDatabaseProvider ConnectionProvider { get; private set; }
		public Prinonor.Common.Sqlite.Database.SQLiteAsyncConnection MainConnection => ConnectionProvider.MainConnection;
		public SQLiteConnection SynchronousMainConnection => ConnectionProvider.MainConnection.SynchronousConnection;

		public DatabaseAware(IDatabaseProvider connectionProvider)
		{
			SimpleContracts.RequiresNotNull(connectionProvider, nameof(connectionProvider));
			ConnectionProvider = connectionProvider;
		}
	}
}
