namespace Prinonor.EntityModel
{
    using System.Collections;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines an implementation that can delete existing entities from some
    /// persistence store.
    /// </summary>
    public interface IEntityDeleting
    {
        /// <summary>
        /// Deletes the specified <paramref name="entity"/> from a persistence store,
        /// returning a flag that will be <c>True</c> if anything was deleted.
        /// </summary>
        Task<bool> Delete(object entity);

        /// <summary>
        /// Deletes the specified <paramref name="entity"/> from a persistence store,
        /// returning a flag that will be <c>True</c> if anything was deleted.
        /// </summary>
        Task<bool> Delete(object entity, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Deletes the specified <paramref name="entities"/> from a persistence store,
        /// returning a collection of those entities that were affected.
        /// </summary>
        Task<IList> Delete(IEnumerable entities);

        /// <summary>
        /// Deletes the specified <paramref name="entities"/> from a persistence store,
        /// returning a collection of those entities that were affected.
        /// </summary>
        Task<IList> Delete(IEnumerable entities, System.Threading.CancellationToken cancellationToken);
    }
}
