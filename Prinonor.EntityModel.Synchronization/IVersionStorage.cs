/*
 * Stores and returns a current maximum version for each entity type T, with the version type given
 * as a second type argument. Both calls are asynchronous and cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel;

namespace Prinonor.EntityModel.Synchronization {
  public interface IVersionStorage {
    Task<Version> GetCurrentMaxVersion<T, Version>(CancellationToken cancellationToken)
      where T : class, IVersioned<Version>
      where Version : System.IComparable<Version>;

    Task SetCurrentMaxVersion<T, Version>(Version version, CancellationToken cancellationToken)
      where T : class, IVersioned<Version>
      where Version : System.IComparable<Version>;
  }
}
