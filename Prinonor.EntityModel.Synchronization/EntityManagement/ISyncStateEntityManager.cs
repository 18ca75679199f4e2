using Prinonor.EntityModel.Generics;

namespace Prinonor.EntityModel.Synchronization.EntityManagement
{
    /// <summary>
    /// A provider of <see cref="ISyncStateEntityRepository{T}"/>
    /// </summary>
    /// <remarks>
    /// In a perfect world, this interface would not exist and <see cref="IEntityManager.RepositoryFor{T}"/> would.
    /// </remarks>
    public interface ISyncStateEntityManager
    {
      /// <summary>
      /// Only reference types that implement ISynchronizable can get a sync-aware repository.
      /// </summary>
      ISyncStateEntityRepository<T> RepositoryFor<T>() where T : class, ISynchronizable;
    }
}
