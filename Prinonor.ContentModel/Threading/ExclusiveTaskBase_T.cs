/*
 * Coordinates repeated runs of one runner, so a call made while a run is in flight either joins
 * that run or cancels it, depending on Behaviour. The runner's task is mirrored into a fresh
 * completion source by a continuation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Threading;

namespace Prinonor.ContentModel.Threading
{
    public abstract class ExclusiveTaskBase<TResult> : IDisposable
    {
        public ExclusiveTaskBehaviour Behaviour { get; }
        
        private CancellationTokenSource _runnerCancellationTokenSource;
        private TaskCompletionSource<TResult> _completionSource;
        private Task<TResult> _runningTask;

        private readonly object _lock = new object();
        
        /// <summary>
        /// Before the first run this is already completed; afterwards it is the latest run's
        /// completion, so with CancelPreviousRun it moves on to the newer run.
        /// </summary>
        public Task Completion
        {
            get
            {
                return _completionSource == null
                    ? TaskCompat.CompletedTask
                    : _completionSource.Task;
            }
        }
        
        internal ExclusiveTaskBase(ExclusiveTaskBehaviour behaviour = ExclusiveTaskBehaviour.IgnoreWhileRunning)
        {
            Behaviour = behaviour;
        }

        protected Task<TResult> RunInner(Func<CancellationToken, Task<TResult>> dispatchRunner, CancellationToken cancellationToken)
        {
            lock (_lock)
            {
                // With any behaviour other than CancelPreviousRun, a call during a run joins it:
                // the caller gets the same completion task, and its cancellation token is not
                // used.
                if (!ShouldDispatchRunner())
                {
                    SimpleContracts.RequiresNotNull(_completionSource,
                        nameof(_completionSource), "The developer messed up and failed to ensure that _completionSource is set");
                    return _completionSource.Task;
                }

                // The runner is invoked inside the lock, so its synchronous part runs before
                // another caller can decide whether to join or cancel.
                cancellationToken = CreateRunnerCancellationToken(cancellationToken);
                var runningTask = dispatchRunner(cancellationToken);
                SetupRunner(runningTask);
                
                return _completionSource.Task;
            }
        }

        private bool ShouldDispatchRunner()
        {
            if (Behaviour == ExclusiveTaskBehaviour.CancelPreviousRun)
            {
                CancelPreviousRun();
            }
            else
            {
                if (_runningTask != null)
                {
                    return false;
                }
            }

            return true;
        }

        private void CancelPreviousRun()
        {
            // Swaps the field to null, so a later call finds nothing left to cancel.
            var runnerCancellation = 
                Interlocked.CompareExchange(ref _runnerCancellationTokenSource, null, _runnerCancellationTokenSource);
            
            if (runnerCancellation == null) return;
            if (!runnerCancellation.IsCancellationRequested)
            {
                runnerCancellation.Cancel();
            }
            runnerCancellation.Dispose();
        }

        private CancellationToken CreateRunnerCancellationToken(CancellationToken cancellationToken)
        {
            _runnerCancellationTokenSource = new CancellationTokenSource();
            // CancellationToken.None equals default, so Run() without a token gets just the
            // internal token; a caller's token is linked so that either source cancels the run.
            return cancellationToken == default(CancellationToken)
                ? _runnerCancellationTokenSource.Token
                : CancellationTokenSource.CreateLinkedTokenSource(_runnerCancellationTokenSource.Token, cancellationToken).Token;
        }

        private void SetupRunner(Task<TResult> runningTask)
        {
            if (runningTask == null)
            {
                throw new InvalidOperationException("Invalid runner implementation: The underlying runner callback returned no task instance");
            }
            
            // Each run gets its own completion source, captured by the continuation, so a replaced
            // run completes its own callers' task and not the newer one.
            var completionSource = new TaskCompletionSource<TResult>();
            _runningTask = runningTask;
            _completionSource = completionSource;
            
            runningTask.ContinueWith(completedTask => 
                OnRunnerCompleted(completedTask, runningTask, completionSource),
                TaskScheduler.Default);
        }

        private void OnRunnerCompleted(Task completedTask, Task<TResult> scheduledTask, TaskCompletionSource<TResult> completionSource)
        {
            // cleared first: a continuation of the completion may start the next run right away
            _runningTask = null;

            if (completedTask.IsCanceled || _runnerCancellationTokenSource?.IsCancellationRequested == true)
            {
                completionSource.TrySetCanceled();
            }
            else if (completedTask.IsFaulted)
            {
                // Passing the inner exceptions lets awaiting the completion rethrow the runner's
                // original exception rather than an AggregateException.
                completionSource.TrySetException(completedTask.Exception.InnerExceptions);
            }
            else
            {
                completionSource.TrySetResult(scheduledTask.Result);
            }
        }

        /// <summary>
        /// Cancels and disposes the current run's token source.
        /// </summary>
        public void Dispose()
        {
            CancelPreviousRun();
        }
    }
}
