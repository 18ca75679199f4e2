/*
 * Declares updating either one entity, which returns a bool, or a sequence of entities, which
 * returns a list, each with and without a CancellationToken.
 */
namespace Prinonor.EntityModel.Generics
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IEntityUpdating<T> where T: class
    {
        Task<bool> Update(T entity);
        Task<IList<T>> Update(IEnumerable<T> entities);

        Task<bool> Update(T entity, CancellationToken cancellationToken);
        Task<IList<T>> Update(IEnumerable<T> entities, CancellationToken cancellationToken);
    }
}
