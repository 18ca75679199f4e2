namespace Prinonor.EntityModel
{
    using System.Collections;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines an implementation that can update existing entities in some underlying
    /// persistence store.
    /// </summary>
    public interface IEntityUpdating
    {
        /// <summary>
        /// Updates the specified <paramref name="entity"/> with the values contained therein,
        /// returning a flag that will be <c>True</c> if anything was updated.
        /// </summary>
        Task<bool> Update(object entity);

        /// <summary>
        /// Updates the specified <paramref name="entities"/> with the values contained therein,
        /// returning the set of all entities that were updated.
        /// </summary>
        Task<IList> Update(IEnumerable entities);

        /// <summary>
        /// Updates the specified <paramref name="entity"/> with the values contained therein,
        /// returning a flag that will be <c>True</c> if anything was updated.
        /// </summary>
        Task<bool> Update(object entity, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Updates the specified <paramref name="entities"/> with the values contained therein,
        /// returning the set of all entities that were updated.
        /// </summary>
        Task<IList> Update(IEnumerable entities, System.Threading.CancellationToken cancellationToken);
    }
}
