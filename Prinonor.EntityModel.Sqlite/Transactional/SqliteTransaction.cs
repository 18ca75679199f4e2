/*
 * Finishes a transaction that was begun while an outer transaction lock was held, and takes
 * ownership of that lock. Commit or rollback runs its SQL statement under the connection lock and
 * then disposes the transaction lock so the next transaction can begin.
 */
using System;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.EntityModel.Transactional;
using SQLite;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
	internal class SqliteTransaction : BaseTransaction
	{
		private readonly SQLiteConnectionWithLock _connection;
		/// <summary>
		/// This lock is disposed once commit or rollback finishes, whether that step succeeds or
		/// throws.
		/// </summary>
		private readonly IDisposable _transactionLock;

		public SqliteTransaction(SQLiteConnectionWithLock connection, IDisposable transactionLock)
		{
			_connection = connection.NotNull();
			_transactionLock = transactionLock.NotNull();
		}

		#region Overrides of Transaction

		protected override void DoCommit()
		{
			using (_transactionLock)
			{
				using (_connection.Lock())
				{
					try
					{
						_connection.Execute("commit");
					}
					// shouldn't happen  with transaction lock, but just in Case.
					catch (SQLiteException e) when (e.Result == SQLite3.Result.Busy)
					{
						// On a Busy result, the transaction is rolled back and the original
						// exception is rethrown. If the rollback also fails, both errors are
						// thrown together in an AggregateException.
						try
						{
							_connection.Execute("rollback");
						}
						catch (Exception e2)
						{
							Logger.Error($"Caugh Busy Exception on Commit, could not rollback Transaction! {e2}");
							throw new AggregateException("Caugh Busy Exception on Commit, could not rollback Transaction!", e, e2);
						}

						throw;
					}
				}
			}
		}

		protected override void DoRollback()
		{
			using (_transactionLock)
			{
				using (_connection.Lock())
				{
					_connection.Execute("rollback");
				}
			}
		}

		#endregion
	}
}
