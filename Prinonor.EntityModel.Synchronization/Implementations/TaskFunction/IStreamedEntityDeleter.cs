using Prinonor.Common.Streaming;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
    /// <summary>
    /// Deletes entities streamed to it, by entity or by key.
    /// </summary>
    public interface IStreamedEntityDeleter<in T, in Key> : IStreamedOperation<T>, IKeyStreamedOperation<Key>
    {
    }
}
