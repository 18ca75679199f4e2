/*
 * Writes entities one at a time as an upsert behind the streamed-operation interface. Push tries
 * Insert first and falls back to Update when the insert attempt throws. When both attempts fail,
 * their exceptions are recorded on the run-wide SynchronizationParameter instead of being thrown.
 * Flush has nothing buffered and completes at once.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Streaming;
using Prinonor.Common.Threading;
using Prinonor.EntityModel.Generics;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   public class StreamedNonBatchRepositoryInserter<T> : IStreamedOperation<T> where T : class
   {
      private readonly IEntityRepository<T> _repository;
      private readonly SynchronizationParameter _syncParameter;

      public StreamedNonBatchRepositoryInserter(IEntityManager entityManager, SynchronizationParameter syncParameter)
      {
         _repository = entityManager.RepositoryFor<T>().NotNull();
         _syncParameter = syncParameter;
      }

      public Task Flush()
      {
         return TaskCompat.CompletedTask;
      }

      public async Task Push(T item)
      {
         try
         {
            // Requires checks the bool returned by Insert, using the given message.
            SimpleContracts.Requires(await _repository.Insert(item).AnyContext(), $"Could not insert item {item}!");
         }
         catch (Exception ex1)
         {
            try 
            {
               SimpleContracts.Requires(await _repository.Update(item).AnyContext(), $"Could not update item {item}!");
            }
            catch (Exception ex2)
            {
               SynchronizationParameter sync = _syncParameter;
               // Both causes are kept, insert failure first, so the recorded error shows why each
               // attempt failed. Push then completes normally.
               AggregateException exception = new AggregateException($"Could not insert or update entity {item}.", new Exception[] { ex1, ex2 });
               sync.AddException(exception);
            }
         }
      }
   }
}
