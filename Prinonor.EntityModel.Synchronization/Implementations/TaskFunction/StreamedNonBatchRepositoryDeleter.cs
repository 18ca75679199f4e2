/*
 * Deletes entities straight through the repository, one at a time, behind a streamed-operation
 * interface. Each Push deletes immediately. Because nothing is buffered, Flush has no work left
 * and returns an already completed task.
 */
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.ObjectModel;
using Prinonor.Common.Streaming;
using Prinonor.Common.Threading;
using Prinonor.EntityModel.Generics;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   public class StreamedNonBatchRepositoryDeleter<T, Key> : IStreamedEntityDeleter<T, Key>
      where T : class, IIdentifiable<Key>
      where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
   {
      private readonly IEntityRepository<T> _repository;

      public StreamedNonBatchRepositoryDeleter(IEntityManager entityManager)
      {
         _repository = entityManager.RepositoryFor<T>().NotNull();
      }

      public Task Flush()
      {
         return TaskCompat.CompletedTask;
      }

      public Task Push(T item)
      {
         return _repository.Delete(item);
      }

      /// <summary>
      /// First fetches the entity whose Id equals the key, then deletes it through Push. This takes
      /// two repository calls per key.
      /// </summary>
      public async Task PushKey(Key itemKey) 
      {
         T item = await _repository.FetchOne(e => e.Id.Equals(itemKey)).AnyContext();
         await Push(item).AnyContext();
      }
   }
}
