/*
 * Wraps a named SQLite savepoint on a locking connection. The constructor creates the savepoint
 * under the connection lock, and commit or rollback take the lock again to release it or roll back
 * to it.
 */
using SQLite;
using Prinonor.Common;
using Prinonor.EntityModel.Transactional;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
	/// <summary>
	/// Note this is a None-Async Transaction!!
	/// </summary>
	public class SqliteSavepoint : BaseTransaction
	{
		private readonly SQLiteConnectionWithLock _connection;

		#region Implementation of ITransaction

		public string SavepointName { get; }

		#endregion

		public SqliteSavepoint(SQLiteConnectionWithLock connection)
		{
			SimpleContracts.RequiresNotNull(connection, nameof(connection));

			_connection = connection;
			using (connection.Lock())
			{
				// The name returned here is the only handle later used to release the savepoint or
				// roll back to it.
				SavepointName = connection.SaveTransactionPoint();
			}
		}

		protected override void DoCommit()
		{
			using (_connection.Lock())
			{
				_connection.Release(SavepointName);
			}
		}

		protected override void DoRollback()
		{
			using (_connection.Lock())
			{
				_connection.RollbackTo(SavepointName);
			}
		}
	}
}
