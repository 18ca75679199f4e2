namespace Prinonor.EntityModel
{
    /// <summary>
    /// Fetches, inserts, updates and deletes the entities of one type in some persistence store.
    /// </summary>
    public interface IEntityRepository : IEntityFetching, IEntityInserting, IEntityUpdating, IEntityDeleting
    {
    }
}
