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

            Assert.Equal(27, result);
            var topLevel = reports.Where(r => r.SubStates.Count == 0).Select(r => r.CurrentStep).ToList();
            Assert.Equal(new[] {0, 1, 2, 3}, topLevel);
            Assert.All(reports, r => Assert.Equal(3, r.TotalSteps));
        }

        [Fact]
        public async Task TaskListKeepsTheOrderOfItsInputs()
        {
            var list = new TaskList<int, int>(new Step(x => x * x), concurrency: 3);

            var result = await list.Run(Enumerable.Range(1, 20).ToList());

            Assert.Equal(Enumerable.Range(1, 20).Select(x => x * x), result);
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
            var heavy = aggregate.AddProgress(3f);

            heavy.Report(new ChildProgress {Completion = 1, Complete = true});
            light.Report(new ChildProgress {Completion = 0.5});

            Assert.Equal(0.875, aggregate.Completion, 3);
            Assert.Equal(1, aggregate.CompletedStepsCount);
            Assert.False(aggregate.Complete);
            Assert.Equal(2, changes);
        }
    }
}
