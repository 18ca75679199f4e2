/*
 * Plain exception type with the three standard constructors and no extra members; its distinct
 * type lets callers catch constraint violations separately.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Exceptions {
  public class StatusConstraintViolationException : Exception {
    public StatusConstraintViolationException() {
    }

    public StatusConstraintViolationException(string message) : base(message) {
    }

    public StatusConstraintViolationException(string message, Exception innerException) : base(message,
      innerException) {
    }
  }
}
