/*
 * Implements ITransactionable by opening savepoints on the held locking connection rather than
 * full transactions. Both begin methods return a SqliteSavepoint, and the async method simply
 * wraps the synchronous result.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.EntityModel.Transactional;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
	public class SqliteSavepointOpener : SqliteConnectionHolder, ITransactionable
	{
		public SqliteSavepointOpener(IDatabaseProvider databaseProvider, string connectionLabel = DatabaseConnectionService.MainConnectionLabel) 
			: base(databaseProvider, connectionLabel)
		{

		}

		public SqliteSavepointOpener(SQLiteAsyncConnectionExt connection) 
			: base(connection)
		{
		}

		#region Implementation of ITransactionable

		public ITransaction BeginTransaction()
		{
			return new SqliteSavepoint(LockingConnection);
		}

		/// <summary>
		/// If cancellation is already requested, this throws before any savepoint exists. Otherwise
		/// the savepoint is created synchronously and returned as an already completed task.
		/// </summary>
		public Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			return Task.FromResult<ITransaction>(BeginTransaction());
		}

		#endregion

	}
}
