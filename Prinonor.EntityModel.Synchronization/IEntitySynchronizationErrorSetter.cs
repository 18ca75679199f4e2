using System;

namespace Prinonor.EntityModel.Synchronization {
  /// <summary>
  /// This service is responsible for marking an entity as failed
  /// Entities that are marked as failed could be retried or target of error resolutions.
  /// </summary>
  public interface IEntitySynchronizationErrorSetter {
    /// <summary>
    /// Marks an entity as having an error during a synchronization
    /// </summary>
    /// <param name="entity">The entity in error</param>
    /// <param name="exception">The exception explaining the error</param>
    /// <returns>true if the operation succeeded, false otherwise</returns>
    bool SetSynchronizationError(ISynchronizable entity, Exception exception);
  }
}
