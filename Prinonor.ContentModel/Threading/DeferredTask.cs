/*
 * Debounces an asynchronous runner: each schedule call restarts a delay, and the runner runs once
 * the delay elapses without another call. One dispatch loop, started from the Initial state,
 * waits, runs, and loops again if a schedule call arrived during the run. The state, the token
 * source and the completion source are guarded by one lock. Cancelling the wait token serves both
 * to restart the delay and, through Cancel, to stop the loop, and the state tells the two cases
 * apart.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;

namespace Prinonor.ContentModel.Threading
{
    public class DeferredTask
    {
        private readonly object _lock = new object();

        private readonly Func<CancellationToken, Task> _runner;
        private readonly int _defaultDeferralInMilliseconds;

        private int _currentDeferralInMilliseconds;
        private State _state = State.Initial;
        private TaskCompletionSource<bool> _completionSource = new TaskCompletionSource<bool>();
        private CancellationTokenSource _cancellationTokenSource;

        public event EventHandler<ExceptionEventArgs> ExceptionOccured;
        
        public Task Completion => _completionSource.Task;

        public DeferredTask(Func<CancellationToken, Task> runner, TimeSpan defaultDeferral)
            : this(runner, (int) defaultDeferral.TotalMilliseconds)
        {
        }

        private DeferredTask(Func<CancellationToken, Task> runner, int defaultDeferralInMilliseconds)
        {
            SimpleContracts.RequiresNotNull(runner, "runner");
            // Checked after truncation, so a TimeSpan under one millisecond becomes 0 and is
            // rejected.
            SimpleContracts.Requires<ArgumentException>(defaultDeferralInMilliseconds > 0,
                "defaultDeferralInMilliseconds should be greater than zero");

            _runner = runner;
            _defaultDeferralInMilliseconds = defaultDeferralInMilliseconds;
        }

        private void ScheduleInternal(int deferralInMilliseconds)
        {
            // Set before the state switch, so a restarted wait or a rescheduled loop picks up this
            // deferral; zero or negative values skip the delay.
            Interlocked.Exchange(ref _currentDeferralInMilliseconds, deferralInMilliseconds);

            lock (_lock)
            {
                switch (_state)
                {
                    case State.Running:
                        // The runner is not interrupted; the loop runs again after it finishes.
                        _state = State.ReScheduled;
                        break;
                    case State.ReScheduled:
                        break;
                    case State.WaitingForExecution:
                        // Cancelling the wait token makes Task.Delay throw, and the catch in
                        // Dispatch restarts the wait with the current deferral. Example: with a
                        // 500 ms default and a second Schedule after 200 ms, the runner starts
                        // about 700 ms after the first call.
                        _cancellationTokenSource?.Cancel();
                        _cancellationTokenSource = null;
                        break;
                    case State.Initial:
                    default:
                        // Dispatch runs synchronously up to its yield, so it creates the token
                        // source under this lock, and WaitingForExecution is set before the lock
                        // is released, which is the state ScheduleAndRun later requires.
                        Dispatch().FireAndForget();
                        _state = State.WaitingForExecution;
                        break;
                }
            }
        }

        public void ScheduleInstant()
        {
            ScheduleInternal(0);
        }

        public void Schedule(TimeSpan deferral)
        {
            ScheduleInternal((int) deferral.TotalMilliseconds);
        }
        
        public void Schedule()
        {
            ScheduleInternal(_defaultDeferralInMilliseconds);
        }
        
        public void Cancel()
        {
            CancellationTokenSource cancellationSource;
            lock (_lock)
            {
                // a dispatch loop still running ends itself and returns to Initial; a Schedule() before that reschedules it
                _state = _state == State.Initial ? State.Initial : State.Running;
                cancellationSource = _cancellationTokenSource;
                _cancellationTokenSource = null;
            }
            
            cancellationSource?.Cancel();
        }

        private async Task Dispatch()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            // Captured locally so the finally block can tell whether this run's completion has
            // finished and swap in a fresh one.
            var completion = _completionSource;
            var cancellationToken = _cancellationTokenSource.Token;
            
            // Guarantees that the following lines never execute synchronously within the caller
            await Task.Yield();

            var shouldReScheduleCore = false;
            do
            {
                try
                {
                    await ScheduleAndRun(cancellationToken).ConfigureAwait(false);
                    shouldReScheduleCore = ConsiderReSchedule();
                    completion.TrySetResult(true);
                }
                catch (OperationCanceledException ct)
                {
                    // A cancellation carrying a token other than this loop's own is treated as the
                    // run ending cancelled, not as a restart of the wait.
                    if (ct.CancellationToken != cancellationToken)
                    {
                        shouldReScheduleCore = ConsiderReSchedule();
                        completion.TrySetCanceled();
                        continue;
                    }

                    lock (_lock)
                    {
                        // ReScheduled here means Cancel was followed by a new schedule call, so
                        // the wait starts over instead of ending.
                        if (_state == State.ReScheduled) _state = State.WaitingForExecution;
                        if (_state != State.WaitingForExecution)
                        {
                            _state = State.Initial;
                            shouldReScheduleCore = false;
                            completion.TrySetCanceled();
                            continue;
                        }
                        
                        _cancellationTokenSource = new CancellationTokenSource();
                        cancellationToken = _cancellationTokenSource.Token;
                        shouldReScheduleCore = true;
                    }
                }
                catch (Exception ex)
                {
                    shouldReScheduleCore = ConsiderReSchedule();
                    completion.TrySetException(ex);
                    // Raised after the completion is faulted; the loop still runs again if the run
                    // was rescheduled.
                    ExceptionOccured?.Invoke(this, new ExceptionEventArgs(ex));
                }
                finally
                {
                    lock (_lock)
                    {
                        // a run rescheduled while waiting keeps its completion for the run that follows
                        if (completion.Task.IsCompleted) completion = _completionSource = new TaskCompletionSource<bool>();
                    }
                }
            } while (shouldReScheduleCore);
        }

        private async Task ScheduleAndRun(CancellationToken cancellationToken)
        {
            var deferral = _currentDeferralInMilliseconds;
            if (deferral > 0)
            {
                await Task.Delay(deferral, cancellationToken).ConfigureAwait(false);
            }

            lock (_lock)
            {
                SimpleContracts.Requires<InvalidOperationException>(_state == State.WaitingForExecution,
                    $"Is in state {_state:g}. Required State: {nameof(State.WaitingForExecution)}");

                _state = State.Running;
            }

            await _runner(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Called after each run: returns true and re-arms the wait when a schedule call came in
        /// during the run; otherwise it drops back to Initial, so the next schedule call starts a
        /// new loop.
        /// </summary>
        private bool ConsiderReSchedule()
        {
            lock (_lock)
            {
                if (_state == State.ReScheduled)
                {
                    _state = State.WaitingForExecution;
                    return true;
                }

                _state = State.Initial;
                return false;
            }
        }

        /// <summary>
        /// Initial means no loop is active, WaitingForExecution covers the delay, Running covers
        /// the runner, and ReScheduled records a schedule call made during a run.
        /// </summary>
        private enum State
        {
            Initial,
            WaitingForExecution,
            Running,
            ReScheduled
        }
    }
}
