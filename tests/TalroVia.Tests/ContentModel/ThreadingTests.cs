/*
 * Exercises the TaskFunction-based threading helpers. These are a chain that feeds each step's
 * result into the next while it reports progress, and a TaskList that runs one function over
 * inputs concurrently. Also tested are failures in workers, DeferredTask scheduling and
 * cancellation, ExclusiveTask being restarted from its own completion, and weighted progress
 * aggregation. Step wraps a plain function, so each test can state its work as a lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Xunit;

namespace TalroVia.Tests.ContentModel
{
    public class ThreadingTests
    {
        private class Step : TaskFunction<int, int>
        {
            private readonly Func<int, int> _function;

            public Step(Func<int, int> function)
            {
                _function = function;
            }

            /// <summary>
            /// The function runs before Task.FromResult, so a throwing function makes Execute throw
            /// directly rather than return a faulted task.
            /// </summary>
            protected override Task<int> Execute(int parameter, CancellationToken ct, IProgress<ProgressState> progress)
            {
                return Task.FromResult(_function(parameter));
            }
        }

        [Fact]
        public async Task TaskChainHandsEachResultOnAndReportsItsSteps()
        {
            var reports = new List<ProgressState>();
            var chain = TaskChainHelper.Of(new Step(x => x + 1), new Step(x => x * 10), new Step(x => x - 3));

            var result = await chain.Run(2, CancellationToken.None, new ImmediateProgress<ProgressState>(reports.Add));

            // Trace: 2 + 1 = 3, 3 * 10 = 30, 30 - 3 = 27.
            Assert.Equal(27, result);
            // Reports without sub-states are taken as the chain's own; the expected steps 0
            // through 3 are one more than the number of steps, and every report must carry a total
            // of 3.
            var topLevel = reports.Where(r => r.SubStates.Count == 0).Select(r => r.CurrentStep).ToList();
            Assert.Equal(new[] {0, 1, 2, 3}, topLevel);
            Assert.All(reports, r => Assert.Equal(3, r.TotalSteps));
        }

        [Fact]
        public async Task TaskListKeepsTheOrderOfItsInputs()
        {
            // With concurrency 3, items may finish out of order, yet the result must follow input
            // order: 1, 4, 9 … 400.
            var list = new TaskList<int, int>(new Step(x => x * x), concurrency: 3);

            var result = await list.Run(Enumerable.Range(1, 20).ToList());

            Assert.Equal(Enumerable.Range(1, 20).Select(x => x * x), result);
        }

        [Fact]
        public async Task AListWhoseWorkersAllFailEndsWithTheirError()
        {
            var failing = new Step(x => throw new FormatException());
            var items = Enumerable.Range(1, 20).ToList();

            // Both the plain TaskList and the TaskListVisitor, which reaches items through
            // TaskListVisitorListElements, must rethrow the workers' FormatException itself;
            // WaitAsync turns a hang into a timeout failure.
            await Assert.ThrowsAsync<FormatException>(() => new TaskList<int, int>(failing, 2).Run(items).WaitAsync(TimeSpan.FromSeconds(10)));
            await Assert.ThrowsAsync<FormatException>(() => new TaskListVisitor<List<int>, int>(l => new TaskListVisitorListElements<int>(l), failing, 2)
                .Run(items).WaitAsync(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task ADeferredTaskRescheduledWhileWaitingCompletesItsCompletionWithTheRun()
        {
            var runs = 0;
            var deferred = new DeferredTask(_ => Task.FromResult(++runs), TimeSpan.FromMilliseconds(200));

            deferred.Schedule();
            var completion = deferred.Completion;
            // This second Schedule arrives while the 200 ms wait is still pending; the completion
            // taken before it must still finish with the single run that follows.
            deferred.Schedule();

            await completion.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(1, runs);
        }

        [Fact]
        public async Task ADeferredTaskCancelledWhileRunningIsCancelledAndAScheduleAfterThatRunsOnce()
        {
            var runs = 0;
            var errors = 0;
            var started = new SemaphoreSlim(0);
            var gate = new SemaphoreSlim(0);
            // Each run counts itself, signals started, blocks on gate, then throws if cancelled by
            // then; ScheduleInstant starts it without the delay.
            DeferredTask Deferred()
            {
                var deferred = new DeferredTask(async ct =>
                {
                    Interlocked.Increment(ref runs);
                    started.Release();
                    await gate.WaitAsync();
                    ct.ThrowIfCancellationRequested();
                }, TimeSpan.FromMilliseconds(10));
                deferred.ExceptionOccured += (_, __) => Interlocked.Increment(ref errors);
                deferred.ScheduleInstant();
                return deferred;
            }

            var cancelled = Deferred();
            await started.WaitAsync();
            var completion = cancelled.Completion;
            // Cancel lands while the run is blocked; releasing gate lets it reach
            // ThrowIfCancellationRequested, so the completion taken during that run ends
            // cancelled.
            cancelled.Cancel();
            gate.Release();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => completion.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.True(completion.IsCanceled);

            runs = 0;
            var rescheduled = Deferred();
            await started.WaitAsync();
            // Cancel followed by Schedule during a blocked run: a second run must start, its
            // completion is taken once it has begun, and the extra gate releases keep it from
            // blocking.
            rescheduled.Cancel();
            rescheduled.Schedule();
            gate.Release();
            await started.WaitAsync();
            completion = rescheduled.Completion;
            gate.Release(10);
            await completion.WaitAsync(TimeSpan.FromSeconds(10));
            // The pause lets any stray extra run or error show up before counting: two runs in
            // total, and cancellation is never reported through ExceptionOccured.
            await Task.Delay(100);

            Assert.Equal(2, runs);
            Assert.Equal(0, errors);
        }

        [Fact]
        public async Task AnExclusiveTaskStartedFromTheCompletionOfItsRunRunsAgain()
        {
            var runs = 0;
            var gate = new TaskCompletionSource<int>();
            var task = new ExclusiveTask<int>(_ => runs++ == 0 ? gate.Task : Task.FromResult(2));

            // The continuation calls Run synchronously as the first run completes; that call must
            // start a new run returning 2, not hand back the finishing run's 1.
            var second = task.Run().ContinueWith(_ => task.Run(), TaskContinuationOptions.ExecuteSynchronously).Unwrap();
            gate.SetResult(1);

            Assert.Equal(2, await second.WaitAsync(TimeSpan.FromSeconds(10)));
        }

        private class ChildProgress : ICompletableProgressUpdate
        {
            public double Completion { get; set; }
            public bool Complete { get; set; }
        }

        [Fact]
        public void AggregatedProgressWeighsItsChildren()
        {
            var aggregate = new AggregatedProgressUpdate();
            var changes = 0;
            aggregate.ProgressChanged += (_, __) => changes++;
            var light = aggregate.AddProgress();
            // The expected 0.875 fits weights of 1 and 3: (0.5 × 1 + 1 × 3) / 4 = 3.5 / 4.
            var heavy = aggregate.AddProgress(3f);

            heavy.Report(new ChildProgress {Completion = 1, Complete = true});
            light.Report(new ChildProgress {Completion = 0.5});

            Assert.Equal(0.875, aggregate.Completion, 3);
            // Only heavy reported Complete, so one step is completed and the aggregate is not
            // complete; each Report raised ProgressChanged once.
            Assert.Equal(1, aggregate.CompletedStepsCount);
            Assert.False(aggregate.Complete);
            Assert.Equal(2, changes);
        }
    }
}
