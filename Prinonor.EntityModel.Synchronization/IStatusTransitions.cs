/*
 * The status graph as data: the valid statuses and, for each one, the statuses reachable from it.
 */
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization {
  public interface IStatusTransitions {
    IList<SynchronizableStatus> ValidStatus { get; }
    IDictionary<SynchronizableStatus, IList<SynchronizableStatus>> ValidTransitions { get; }
  }
}
