namespace Prinonor.EntityModel
{
    using System.Collections;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines an implementation that can insert new entities into some persistence store.
    /// </summary>
    public interface IEntityInserting
    {
        /// <summary>
        /// Inserts the specified <paramref name="entity"/> into some sort of peristence store,
        /// returning a flag that is <c>True</c> if the insert was successful.
        /// </summary>
        Task<bool> Insert(object entity);

        /// <summary>
        /// Inserts the specified <paramref name="entities"/> into some sort of peristence store,
        /// returning a collection of those entities that were inserted.
        /// </summary>
        Task<IList> Insert(IEnumerable entities);

        /// <summary>
        /// Inserts the specified <paramref name="entity"/> into some sort of peristence store,
        /// returning a flag that is <c>True</c> if the insert was successful.
        /// </summary>
        Task<bool> Insert(object entity, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Inserts the specified <paramref name="entities"/> into some sort of peristence store,
        /// returning a collection of those entities that were inserted.
        /// </summary>
        Task<IList> Insert(IEnumerable entities, System.Threading.CancellationToken cancellationToken);
    }
}
