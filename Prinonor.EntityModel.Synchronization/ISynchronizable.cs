using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.EntityManagement;

namespace Prinonor.EntityModel.Synchronization
{
  /// <summary>
  /// The status is held as a string; ISynchronizableStatusConstraints resolves it to a
  /// SynchronizableStatus by identifier.
  /// </summary>
  public interface ISynchronizable
  {
    /// <summary>
    /// The current synchronization status of the entity.
    /// </summary>
    /// <remarks>
    /// This property is updated by <see cref="ISyncStateEntityRepository{T}"/> when a synchronization transition occurs
    /// </remarks>
    string SyncStatus { get; set; }

    /// <summary>
    /// The current synchronization error associated with this entity
    /// </summary>
    /// <remarks>
    /// This property is updated by synchronization workers dealing with error.
    /// </remarks>
    string SyncError { get; set; }
  }
}
