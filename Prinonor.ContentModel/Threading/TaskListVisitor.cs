/*
 * Visits the elements of an input object with a pool of concurrent workers and returns the input
 * object itself. An element function turns the input into an ITaskListVisitorElements, which gives
 * a count for progress and a sequence to enqueue. The queue, worker loop, cancellation and
 * progress aggregation follow the same pattern as TaskList, but the visitor's results are
 * discarded. Two element sources are provided: one exposes a collection directly, and one converts
 * each item lazily while it is enqueued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;
using Prinonor.Common.Extensions;
using Nito.AsyncEx;

namespace Prinonor.ContentModel.Threading
{
    public class TaskListVisitor<TInOut, TListElement> : TaskFunction<TInOut, TInOut>
    {
        /// <summary>
        /// Called once per Execute to get the elements to visit from the input.
        /// </summary>
        private readonly Func<TInOut, ITaskListVisitorElements<TListElement>> _elementFunction;
        private readonly TaskFunction<TListElement, TListElement> _visitor;
        private readonly int _concurrency;


        public TaskListVisitor(Func<TInOut, ITaskListVisitorElements<TListElement>> elementFunction, TaskFunction<TListElement, TListElement> visitor, int concurrency = 2)
        {
            SimpleContracts.Requires(concurrency > 0, "Need > 0 concurrency!");
            _elementFunction = SimpleContracts.NotNull(elementFunction);
            _visitor = SimpleContracts.NotNull(visitor);
            _concurrency = concurrency;
        }

        protected override async Task<TInOut> Execute(TInOut parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            var enumerable = _elementFunction(parameter);

            // The count is read before enumerating and serves only as the progress total; it is
            // not checked against how many elements are actually yielded.
            var totalSteps = enumerable.Count;
            var workers = new Worker[_concurrency];

            // The bounded queue holds at most three elements per worker, so a lazily converted
            // source is converted only a little ahead of the workers.
            var workCollection = new AsyncProducerConsumerQueue<TListElement>(_concurrency * 3);

            var progressUpdater = CreateSubProgressUpdater(progress, workers, totalSteps);

            for (var i = 0; i < _concurrency; i++)
            {
                workers[i] = new Worker(_visitor, progressUpdater, ct);
            }

            progress.Report(new ProgressState(0, totalSteps));
            var workerTasks = Task.WhenAll(workers.Select(w => w.Start(workCollection)));

            // Elements is enumerated once here, on the producer, so any lazy conversion runs in
            // this loop.
            foreach (var listElement in enumerable.Elements)
            {
                var enqueued = workCollection.EnqueueAsync(listElement, ct);
                // all workers have ended (failed): nobody takes the work any more
                if (await Task.WhenAny(enqueued, workerTasks).AnyContext() != enqueued) break;
                // A cancelled enqueue still completes the enqueued task, so the token is checked
                // explicitly here.
                if (ct.IsCancellationRequested) break;
            }

            // Lets the workers' dequeue end once the remaining elements are taken.
            workCollection.CompleteAdding();

            await workerTasks.AnyContext();
            // Turns a cancelled run into OperationCanceledException even if every worker ended
            // normally.
            ct.ThrowIfCancellationRequested();

            progressUpdater();
            // The same object comes back; any effect of the visit must come from the visitor
            // changing the elements themselves.
            return parameter;
        }

        private Action CreateSubProgressUpdater(IProgress<ProgressState> progress, Worker[] workers, int totalSteps)
        {
            // With a NoopProgress the workers call an empty action and skip the aggregation.
            if (progress is NoopProgress) return () => { };

            var subProgress = new ProgressState[_concurrency];
            return NewSubProgressUpdater(progress, workers, totalSteps, subProgress);
        }

        private Action NewSubProgressUpdater(IProgress<ProgressState> progress, Worker[] workers, int totalSteps, ProgressState[] subProgress)
        {
            // Sums the completed counts and collects each worker's current step; with workers at 2
            // and 5 of 9 elements, this reports 7 of 9. Each report gets its own copy of the
            // array.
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
            private readonly TaskFunction<TListElement, TListElement> _func;
            private readonly Action _progressUpdater;
            private readonly CancellationToken _ct;
            /// <summary>
            /// Progress of the element currently being visited; it is null between elements.
            /// </summary>
            private ProgressState _progressState;
            private int _completed;
            private readonly object _workLock = new object();

            public Worker(TaskFunction<TListElement, TListElement> func, Action progressUpdater, CancellationToken ct)
            {
                _func = func;
                _progressUpdater = progressUpdater;
                _ct = ct;
            }

            internal async Task Start(AsyncProducerConsumerQueue<TListElement> asyncCollection)
            {
                var progress = new ImmediateProgress<ProgressState>(SetProgress);

                while (true)
                {
                    TListElement item;
                    try
                    {
                        // InvalidOperationException here means the queue has been completed and
                        // emptied, so the worker stops normally; other exceptions fault its task.
                        item = await asyncCollection.DequeueAsync(_ct).AnyContext();
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }

                    // The visitor's returned element is ignored.
                    await _func.Run(item, _ct, progress).AnyContext();
                    // The count is read by the progress callback from other threads.
                    Interlocked.Increment(ref _completed);
                    // Clearing the step state keeps a finished element from showing up as partial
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
    }


    /// <summary>
    /// Exposes a collection unchanged; Count and Elements come from the same collection.
    /// </summary>
    public class TaskListVisitorListElements<TListElement> : ITaskListVisitorElements<TListElement>
    {
        private readonly IReadOnlyCollection<TListElement> _items;

        public TaskListVisitorListElements(IReadOnlyCollection<TListElement> items)
        {
            _items = items;
        }

        public int Count => _items.Count;
        public IEnumerable<TListElement> Elements => _items;
    }

    /// <summary>
    /// Converts each input item only when Elements is enumerated.
    /// </summary>
    public class TaskListVisitorLazyElements<TInputElement, TListElement> : ITaskListVisitorElements<TListElement>
    {
        private readonly IReadOnlyCollection<TInputElement> _items;
        private readonly Func<TInputElement, TListElement> _converter;

        public TaskListVisitorLazyElements(IReadOnlyCollection<TInputElement> items, Func<TInputElement, TListElement> converter)
        {
            _items = items;
            _converter = converter;
        }

        public int Count => _items.Count;
        /// <summary>
        /// Select is deferred, so the converter runs once per element on each enumeration; Execute
        /// enumerates once, while enqueueing.
        /// </summary>
        public IEnumerable<TListElement> Elements => _items.Select(_converter);
    }
}
