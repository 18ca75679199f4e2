/*
 * A process exception that records the EntityWorker that failed. The worker's string form is put
 * in front of the message: a worker rendering as W with the message "timeout" gives "[W] timeout".
 */
using System;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;

namespace Prinonor.EntityModel.Synchronization.Exceptions
{
  public class SynchronizationWorkerException : SynchronizationProcessException
  {
    public EntityWorker Worker { get; }

    public SynchronizationWorkerException(EntityWorker worker, string message, Exception innerException) : base(
      GetMessage(worker, message), innerException)
    {
      Worker = worker ?? throw new ArgumentNullException(nameof(worker));
    }

    /// <summary>
    /// Runs inside the base constructor call, before the constructor body, so a null worker or
    /// message is rejected here first.
    /// </summary>
    private static string GetMessage(EntityWorker worker, string message)
    {
      if (worker is null) throw new ArgumentNullException(nameof(worker));
      if (message is null) throw new ArgumentNullException(nameof(message));
      return $"[{worker}] {message}";
    }
  }
}
