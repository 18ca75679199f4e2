using Prinonor.EntityModel.Implementations;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;
using Prinonor.EntityModel.Sqlite.Transactional;

namespace Prinonor.EntityModel.Sqlite
{
	/// <summary>
	/// EntityModel which uses a local Sqlite3 Database Instance to store the Data.
	/// </summary>
	public class SqliteEntityManager : EntityManager
	{
		/// <summary>
		/// Connections are looked up by label through the provider, defaulting to the main
		/// connection. Each manager builds its own SqliteTransactionable.
		/// </summary>
		public SqliteEntityManager(IDatabaseProvider databaseProvider, string connectionLabel = DatabaseConnectionService.MainConnectionLabel) 
			: base(new SqliteTransactionable(databaseProvider, connectionLabel))
		{
		}

		/// <summary>
		/// Instantiate a new EntityManager based on a Raw Connection to a given Database! <br/>
		/// Created DbConnection will be shared across EntityManagestores!
		/// </summary>
		/// <param name="connection"></param>
		public SqliteEntityManager(SQLiteAsyncConnectionExt connection) 
			: base(new SqliteTransactionable(connection))
		{
		}
	}
}
