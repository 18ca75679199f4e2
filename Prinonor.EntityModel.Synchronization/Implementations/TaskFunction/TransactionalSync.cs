/*
 * Runs another synchronization function inside a transaction. It begins the transaction, awaits
 * the wrapped function with the same parameter, cancellation token and progress, and then commits.
 * The transaction is disposed when the using block ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Transactional;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   public class TransactionalSync : TaskFunction<SynchronizationParameter, SynchronizationParameter>
   {
      private readonly ITransactionable _transactionable;
      private readonly TaskFunction<SynchronizationParameter, SynchronizationParameter> _syncFunction;

      public TransactionalSync(ITransactionable transactionable, TaskFunction<SynchronizationParameter, SynchronizationParameter> syncFunction)
      {
         _transactionable = transactionable ?? throw new ArgumentNullException(nameof(transactionable));
         _syncFunction = syncFunction ?? throw new ArgumentNullException(nameof(syncFunction));
      }

      protected override async Task<SynchronizationParameter> Execute(SynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
      {
         // Cancellation is passed to the transaction start as well as to the wrapped function.
         using (var tx = await _transactionable.BeginTransactionAsync(ct).AnyContext())
         {
            await _syncFunction.Run(parameter, ct, progress).AnyContext();

            // Reached only if the wrapped function does not throw. Otherwise the transaction is
            // disposed without Commit. Errors that are only recorded in parameter.Exceptions do
            // not prevent the commit.
            tx.Commit();
         }

         return parameter;
      }
   }
}
