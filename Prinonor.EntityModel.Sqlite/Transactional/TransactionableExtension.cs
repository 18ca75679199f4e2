/*
 * Runs an async action inside a transaction from any ITransactionable. Each overload begins the
 * transaction, awaits the action and commits; on any exception it rolls back and rethrows.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Transactional;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
	public static class TransactionableExtension
	{
		public static async Task RunInTransaction(this ITransactionable transactionable, Func<Task> action,
			CancellationToken ct = default(CancellationToken))
		{
			action.RequiresNotNull("No Action to Executed!");

			var tx = await transactionable.BeginTransactionAsync(ct).AnyContext();
			try
			{
				await action().AnyContext();

				// Commit sits inside the try block, so an exception thrown by Commit also leads to
				// Rollback.
				tx.Commit();
			}
			catch
			{
				tx.Rollback();
				throw;
			}


		}

		/// <summary>
		/// This overload follows the same flow, but returns the action's result only after Commit
		/// returns without throwing.
		/// </summary>
		public static async Task<T> RunInTransaction<T>(this ITransactionable transactionable, Func<Task<T>> action,
			CancellationToken ct = default(CancellationToken))
		{
			action.RequiresNotNull("No Action to Executed!");

			var tx = await transactionable.BeginTransactionAsync(ct).AnyContext();
			try
			{
				var result = await action().AnyContext();

				tx.Commit();

				return result;
			}
			catch
			{
				tx.Rollback();
				throw;
			}
		}
	}
}
