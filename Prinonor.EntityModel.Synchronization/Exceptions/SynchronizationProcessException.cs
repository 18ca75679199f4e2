/*
 * Base type for failures during a synchronization run. SynchronizationWorkerException derives from
 * it, so catching this type also catches worker failures.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Exceptions {
  public class SynchronizationProcessException : Exception {
    public SynchronizationProcessException() {
    }

    public SynchronizationProcessException(string message) : base(message) {
    }

    public SynchronizationProcessException(string message, Exception innerException) : base(message, innerException) {
    }
  }
}
