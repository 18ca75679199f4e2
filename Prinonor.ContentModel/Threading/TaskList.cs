/*
 * Runs a TaskFunction over every element of an input list with a fixed number of concurrent
 * workers and returns the results in input order. Execute pushes (index, parameter, result array)
 * items into a bounded async queue that the workers drain. Each worker writes its result into the
 * slot for that index. A shared callback builds overall progress from each worker's completed
 * count and current step state. Enqueueing stops on cancellation or when every worker has ended;
 * then the queue is completed and all workers are awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;
using Nito.AsyncEx;

namespace Prinonor.ContentModel.Threading
{
    public class TaskList<TIn, TOut> : TaskFunction<IReadOnlyList<TIn>, IReadOnlyList<TOut>>
    {
        private readonly TaskFunction<TIn, TOut> _function;
        private readonly int _concurrency;

        public TaskList(TaskFunction<TIn, TOut> function, int concurrency = 2)
        {
            // At least one worker is required, or no item would ever be taken from the queue.
            SimpleContracts.Requires(concurrency > 0, "Need > 0 concurrency!");
            _function = SimpleContracts.NotNull(function);
            _concurrency = concurrency;
        }

        protected override async Task<IReadOnlyList<TOut>> Execute(IReadOnlyList<TIn> parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            var totalSteps = parameter.Count;
            // The array exists before it is filled because the progress callback captures it and
            // reads it later.
            var workers = new Worker[_concurrency];

            // The queue is bounded, so with concurrency 2 at most 6 items wait. EnqueueAsync then
            // waits for room, which keeps the producer from running far ahead of the workers.
            var workCollection = new AsyncProducerConsumerQueue<Work>(_concurrency * 3);
            // One slot per input, so a work item's index is also its output position.
            var outValues = new TOut[totalSteps];

            // The callback is built first because every worker receives it.
            var progressUpdater = CreateSubProgressUpdater(progress, workers, totalSteps);

            for (var i = 0; i < _concurrency; i++)
            {
                workers[i] = new Worker(_function, progressUpdater, ct);
            }

            // Reports 0 of totalSteps before any work starts.
            progress.Report(new ProgressState(0, totalSteps));
            // Workers start before anything is enqueued, so the bounded queue can drain while the
            // producer fills it.
            var workerTasks = Task.WhenAll(workers.Select(w => w.Start(workCollection)));

            for (var i = 0; i < totalSteps; i++)
            {
                var param = parameter[i];
                // Passing the token lets a wait for queue room end on cancellation.
                var enqueued = workCollection.EnqueueAsync(new Work(i, param, outValues), ct);
                // all workers have ended (failed): nobody takes the work any more
                if (await Task.WhenAny(enqueued, workerTasks).ConfigureAwait(false) != enqueued) break;

                // A cancelled enqueue still completes the enqueued task, so the token is checked
                // explicitly here.
                if (ct.IsCancellationRequested) break;
            }

            // Once the queue is empty after this, DequeueAsync throws InvalidOperationException,
            // which ends each worker loop normally.
            workCollection.CompleteAdding();

            // Rethrows any worker's failure. The cancellation check after it turns a cancelled run
            // into OperationCanceledException even if every worker ended normally.
            await workerTasks.ConfigureAwait(false);
            ct.ThrowIfCancellationRequested();

            // The final report carries the completed counts after all workers have finished and
            // their step states have been cleared.
            progressUpdater();
            return outValues;
        }

        private Action CreateSubProgressUpdater(IProgress<ProgressState> progress, Worker[] workers, int totalSteps)
        {
            // With a NoopProgress the workers call an empty action and no per-worker state is
            // gathered.
            if (progress is NoopProgress) return () => { };

            var subProgress = new ProgressState[_concurrency];

            // Sums the completed counts and collects each worker's current step; with workers at 3
            // and 4 of 10 inputs, this reports 7 of 10. The array is reused, but each report gets
            // its own list copy.
            return () =>
            {
                var total = 0;
                for (var i = 0; i < _concurrency; i++)
                {
                    var state = workers[i].GetProgress();
                    total += state.Completed;
                    subProgress[i] = state.StepState;
                }

                progress.Report(new ProgressState(total, totalSteps,
                    new List<ProgressState>(subProgress)));
            };
        }

        private class Worker
        {
            private readonly TaskFunction<TIn, TOut> _func;
            private readonly Action _progressUpdater;
            private readonly CancellationToken _ct;
            /// <summary>
            /// Progress of the item currently in work; it is null between items.
            /// </summary>
            private ProgressState _progressState;
            private int _completed;
            private readonly object _workLock = new object();

            public Worker(TaskFunction<TIn, TOut> func, Action progressUpdater, CancellationToken ct)
            {
                _func = func;
                _progressUpdater = progressUpdater;
                _ct = ct;
            }

            internal async Task Start(AsyncProducerConsumerQueue<Work> asyncCollection)
            {
                // Progress reported by the inner function goes to SetProgress and so to the shared
                // callback.
                var progress = new ImmediateProgress<ProgressState>(SetProgress);

                while (true)
                {
                    Work item;
                    try
                    {
                        // Only the completed-and-empty queue ends the loop quietly; cancellation
                        // and failures of the function end the worker's task with an exception,
                        // which WhenAll surfaces.
                        item = await asyncCollection.DequeueAsync(_ct).ConfigureAwait(false);
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }

                    var outValue = await _func.Run(item.Param, _ct, progress).ConfigureAwait(false);
                    // Each index is enqueued once, so each slot is written by exactly one worker.
                    item.OutValues[item.Index] = outValue;
                    // The count is read by the progress callback, which may run on another
                    // worker's thread.
                    Interlocked.Increment(ref _completed);
                    // Clearing the step state keeps a finished item from showing up as partial
                    // progress.
                    SetProgress(null);
                }
            }

            /// <summary>
            /// The callback runs outside the lock, so this worker holds no lock while the callback
            /// takes each worker's lock in turn.
            /// </summary>
            private void SetProgress(ProgressState progressState)
            {
                lock (_workLock)
                {
                    _progressState = progressState;
                }
                _progressUpdater();
            }

            /// <summary>
            /// Returns the count and the step state as one consistent snapshot.
            /// </summary>
            internal WorkState GetProgress()
            {
                lock (_workLock)
                {
                    return new WorkState(_completed, _progressState);
                }
            }
        }

        private struct WorkState
        {
            public ProgressState StepState { get; }
            public int Completed { get; }

            public WorkState(int completed, ProgressState stepState)
            {
                Completed = completed;
                StepState = stepState;
            }
        }

        /// <summary>
        /// Carries the shared result array with the slot index, so a worker needs no other
        /// reference to store its result.
        /// </summary>
        private class Work
        {
            public int Index { get; }
            public TOut[] OutValues { get; }
            public TIn Param { get; }

            public Work(int index, TIn param, TOut[] outValues)
            {
                Index = index;
                Param = param;
                OutValues = outValues;
            }
        }
    }
}
