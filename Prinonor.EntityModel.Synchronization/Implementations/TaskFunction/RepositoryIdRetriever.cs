/*
 * Collects the ids of all stored entities of a type, except those whose sync status is in a given
 * ignore set. The repository for T is fetched with a filter on SyncStatus, and the result is
 * projected to a set of keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   public class RepositoryIdRetriever : IIdRetriever
   {
      private readonly IEntityManager _entityManager;
      /// <summary>
      /// Statuses to skip. With an empty set, the ids of all entities are returned.
      /// </summary>
      private readonly ISet<string> _syncStatusToIgnore;

      public RepositoryIdRetriever(IEntityManager entityManager, ISet<string> syncStatusToIgnore)
      {
         _entityManager = entityManager;
         _syncStatusToIgnore = syncStatusToIgnore;
      }

      public async Task<ISet<Key>> Fetch<T, Key, Version>()
         where T : class, ISynchronizable<Key, Version>
         where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
         where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>
      {
         var repo = _entityManager.RepositoryFor<T>().NotNull();
         var fetchResult = await repo.Fetch(entity => !_syncStatusToIgnore.Contains(entity.SyncStatus)).AnyContext();
         // The HashSet collapses equal keys, so each id appears once no matter how many entities
         // carry it.
         return new HashSet<Key>(fetchResult.Select(e => e.Id));
      }
   }
}
