/*
 * Rules for one entity type's sync status graph: the set of valid statuses, lookup by identifier,
 * transition validity checks, and operations that move an entity to a new status.
 */
using System.Collections.Generic;
using Prinonor.EntityModel.Synchronization.Implementations;

namespace Prinonor.EntityModel.Synchronization {
  public interface ISynchronizableStatusConstraints {
    ISet<SynchronizableStatus> ValidStatus { get; }
    SynchronizableStatus StatusWithIdentifier(string statusName);

    bool IsTransitionToStatusValid(string currentStatusName, string newStatusName);
    bool IsTransitionToStatusValid(SynchronizableStatus currentStatus, SynchronizableStatus newStatus);
    bool IsTransitionToStatusValid(ISynchronizable entity, string newStatusName);
    void TransitionToStatus(ISynchronizable entity, string newStatus);
    void TransitionToStatus(ISynchronizable entity, SynchronizableStatus newStatus);

    /// <summary>
    /// Reports the outcome instead of forcing it: NoChange, Changed or Invalid.
    /// SyncStateEntityRepository persists only on Changed.
    /// </summary>
    SyncStatusTransition TryTransitionToStatus(ISynchronizable entity,
      SynchronizableStatus newStatus);
  }
}
