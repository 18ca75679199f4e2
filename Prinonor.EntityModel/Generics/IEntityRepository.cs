namespace Prinonor.EntityModel.Generics
{
    /// <summary>
    /// Fetches, inserts, updates and deletes the entities of type <typeparamref name="T"/> in some persistence store.
    /// </summary>
    public interface IEntityRepository<T> : IEntityFetching<T>, IEntityInserting<T>, IEntityUpdating<T>, IEntityDeleting<T>
        where T : class
    {
    }
}
