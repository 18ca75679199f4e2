/*
 * Thrown by EnforceFirstStatusWithSemantics when a constraint set has no status with the requested
 * semantic; otherwise a plain exception.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Exceptions {
  public class SynchronizationSemanticException : Exception {
    public SynchronizationSemanticException() {
    }

    public SynchronizationSemanticException(string message) : base(message) {
    }

    public SynchronizationSemanticException(string message, Exception innerException) : base(message, innerException) {
    }
  }
}
