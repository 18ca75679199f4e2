/*
 * Declares inserting either one entity, which returns a bool, or a sequence of entities, which
 * returns a list, each with and without a CancellationToken.
 */
namespace Prinonor.EntityModel.Generics
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IEntityInserting<T> where T: class
    {
        Task<bool> Insert(T entity);
        Task<IList<T>> Insert(IEnumerable<T> entities);

        Task<bool> Insert(T entity, CancellationToken cancellationToken);
        Task<IList<T>> Insert(IEnumerable<T> entities, CancellationToken cancellationToken);
    }
}
