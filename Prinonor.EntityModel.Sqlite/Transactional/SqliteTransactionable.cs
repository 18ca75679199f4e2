/*
 * Begins real SQLite transactions on the held connection, allowing only one at a time per
 * instance. An async lock is awaited first, then "begin" is executed under the connection lock.
 * The lock's releaser is handed to the returned SqliteTransaction, which disposes it on commit or
 * rollback.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.EntityModel.Transactional;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;
using Nito.AsyncEx;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
	public class SqliteTransactionable : SqliteConnectionHolder, ITransactionable
	{
		/// <summary>
		/// This lock serializes transactions across all callers of this instance and is held from
		/// begin until the transaction ends.
		/// </summary>
		private readonly AsyncLock _lock = new AsyncLock();

		public SqliteTransactionable(IDatabaseProvider databaseProvider, string connectionLabel = DatabaseConnectionService.MainConnectionLabel) 
			: base(databaseProvider, connectionLabel)
		{

		}

		public SqliteTransactionable(SQLiteAsyncConnectionExt connection) 
			: base(connection)
		{
		}


		#region Implementation of ITransactionable

		public ITransaction BeginTransaction()
		{
			throw new System.InvalidOperationException("Use BeginTransactionAsync. Synchronous Method is no longer supported and will be removed in future releases.");
		}

		public async Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
		{
			var connectionLock = await _lock.LockAsync(cancellationToken).ConfigureAwait(false);
			// If cancellation arrives after the lock was granted, the lock is released before
			// throwing, so a transaction that never started does not keep holding it.
			if (cancellationToken.IsCancellationRequested)
			{
				connectionLock.Dispose();

				cancellationToken.ThrowIfCancellationRequested();
			}

			try
			{
				using (LockingConnection.Lock())
				{
					LockingConnection.Execute("begin");
				}
			}
			catch
			{
				connectionLock.Dispose();
				throw;
			}

			return new SqliteTransaction(LockingConnection, connectionLock);
		}

		#endregion


	}
}
