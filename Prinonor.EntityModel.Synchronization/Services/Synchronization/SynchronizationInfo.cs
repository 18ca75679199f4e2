/*
 * Tracks one synchronization run. It owns the run's cancellation source and holds the parameter
 * and settings it was given. It stores progress and raises an event on each change, and it exposes
 * the run's task and finished flag for other code to set. Success is recomputed on every read from
 * the exception list in the parameter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public class SynchronizationInfo
    {
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        public SynchronizationInfo(SynchronizationParameter synchronizationParameter, SynchronizationSettings synchronizationSettings)
        {
            SynchronizationParameter = synchronizationParameter.NotNull(nameof(synchronizationParameter));
            SynchronizationSettings = synchronizationSettings.NotNull(nameof(synchronizationSettings));
        }

        public bool IsCancelled => _cancellationTokenSource.IsCancellationRequested;

        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }

        public CancellationToken CancellationToken => _cancellationTokenSource.Token;
        public ProgressState Progress { get; private set; }
        public event EventHandler<ProgressState> OnProgressChanged;
        public SynchronizationSettings SynchronizationSettings { get; }
        public SynchronizationParameter SynchronizationParameter { get; }
        public bool Finished { get; set; }
        /// <summary>
        /// Success stays true until an exception is added to the parameter's list, and it can still
        /// change after the run ends. For example, with two exceptions ExceptionCount is 2 and
        /// Success is false.
        /// </summary>
        public bool Success => ExceptionCount == 0;
        public int ExceptionCount => SynchronizationParameter.Exceptions.Count;
        public Task SynchronizationTask { get; set; }

        public void AdvanceProgress(ProgressState progress)
        {
            Progress = progress;
            // Progress is stored before the event fires, so handlers that read Progress see the
            // new value. With no subscribers, only the store happens.
            OnProgressChanged?.Invoke(this, progress);
        }
    }
}
