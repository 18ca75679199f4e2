/*
 * Produces the sequence of EntityWorker steps for one entity type. It takes the synchronization
 * context, a streamed operation over T used as the inserter, and a streamed deleter keyed by Key.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Streaming;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction {
  public interface IEntitySynchronizationStepBuilder
  {
    IEnumerable<EntityWorker> Build<T, Key, Version>(ISynchronizationContext context, IStreamedOperation<T> inserter,
      IStreamedEntityDeleter<T, Key> deleter)
      where T : class, ISynchronizable<Key, Version>
      where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
      where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>;
  }
}
