/*
 * Composes typed task functions into a pipeline that is itself a task function, so chains can be
 * nested or run like any single step. Steps are stored untyped and executed in order through
 * RunUnsafe, with each step's result becoming the next step's input, while progress is split into
 * one stage per step. The helper builds chains of two to eight steps by repeated Add calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public class TaskChain<TIn, TOut> : TaskFunction<TIn, TOut>
    {
        /// <summary>
        /// Typing is enforced only at Add time; execution relies on each step's output type
        /// matching the next step's input.
        /// </summary>
        private readonly List<TaskFunction> _tasks;

        public TaskChain(TaskFunction<TIn, TOut> func)
        {
            SimpleContracts.RequiresNotNull(func, nameof(func));
            
            _tasks = new List<TaskFunction>() {func};
        }

        /// <summary>
        /// Takes the list as it is; Add always passes a fresh copy, so chains never share a list.
        /// </summary>
        private TaskChain(List<TaskFunction> tasks)
        {
            _tasks = tasks;
        }

        public TaskChain<TIn, TNewOut> Add<TNewOut>(TaskFunction<TOut, TNewOut> func)
        {
            SimpleContracts.RequiresNotNull(func, nameof(func));
            
            // The original chain is left unchanged, so one prefix can be extended in several
            // directions. Example: a TaskChain<string, int> plus a TaskFunction<int, bool> yields
            // a TaskChain<string, bool> with two steps.
            return new TaskChain<TIn, TNewOut>(new List<TaskFunction>(_tasks) {func});
        }

        protected override async Task<TOut> Execute(TIn parameter, CancellationToken ct, System.IProgress<ProgressState> progress)
        {
            var count = _tasks.Count;
            // Progress is tracked per step: Start before the first step, Next after each completed
            // step, and each step's own reports go through SubProgress.
            var steps = new SteppedProgress(count, progress);
            steps.Start();
            // ImmediateProgress forwards step reports synchronously, so they reach the stepped
            // progress in step order.
            var subProgress = new ImmediateProgress<ProgressState>(steps.SubProgress);
            
            object current = parameter;
            
            foreach (var task in _tasks)
            {
                // The boxed result becomes the next input, and RunUnsafe casts it back to that
                // step's input type.
                current = await task.RunUnsafe(current, ct, subProgress).ConfigureAwait(false);
                steps.Next();
                
                // Checked after each step, so a cancellation during the last step still throws
                // even though its result is ready.
                ct.ThrowIfCancellationRequested();
            }
            
            // Example: for a chain from string to int to bool, the loop ends with a boxed bool
            // that is unboxed here.
            return (TOut)current;
        }
    }

    public static class TaskChainHelper
    {
        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TOut>(
            TaskFunction<TIn, TMid1> task1,
            TaskFunction<TMid1, TOut> task2)
        {
            return new TaskChain<TIn, TMid1>(task1).Add(task2);
        }

        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TMid2, TOut>(
            TaskFunction<TIn, TMid1> task1,
            TaskFunction<TMid1, TMid2> task2,
            TaskFunction<TMid2, TOut> task3)
        {
            return new TaskChain<TIn, TMid1>(task1).Add(task2).Add(task3);
        }

        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TMid2, TMid3, TOut>(
            TaskFunction<TIn, TMid1> task1,
            TaskFunction<TMid1, TMid2> task2,
            TaskFunction<TMid2, TMid3> task3,
            TaskFunction<TMid3, TOut> task4)
        {
            return new TaskChain<TIn, TMid1>(task1).Add(task2).Add(task3).Add(task4);
        }

        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TMid2, TMid3, TMid4, TOut>(
            TaskFunction<TIn, TMid1> task1,
            TaskFunction<TMid1, TMid2> task2,
            TaskFunction<TMid2, TMid3> task3,
            TaskFunction<TMid3, TMid4> task4,
            TaskFunction<TMid4, TOut> task5)
        {
            return new TaskChain<TIn, TMid1>(task1).Add(task2).Add(task3).Add(task4).Add(task5);
        }

        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TMid2, TMid3, TMid4, TMid5, TOut>(
            TaskFunction<TIn, TMid1> task1,
            TaskFunction<TMid1, TMid2> task2,
            TaskFunction<TMid2, TMid3> task3,
            TaskFunction<TMid3, TMid4> task4,
            TaskFunction<TMid4, TMid5> task5,
            TaskFunction<TMid5, TOut> task6)
        {
            return new TaskChain<TIn, TMid1>(task1).Add(task2).Add(task3).Add(task4).Add(task5).Add(task6);
        }

        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TMid2, TMid3, TMid4, TMid5, TMid6, TOut>(
            TaskFunction<TIn, TMid1> task1,
            TaskFunction<TMid1, TMid2> task2,
            TaskFunction<TMid2, TMid3> task3,
            TaskFunction<TMid3, TMid4> task4,
            TaskFunction<TMid4, TMid5> task5,
            TaskFunction<TMid5, TMid6> task6,
            TaskFunction<TMid6, TOut> task7)
        {
            return new TaskChain<TIn, TMid1>(task1).Add(task2).Add(task3).Add(task4).Add(task5).Add(task6).Add(task7);
        }

        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TMid2, TMid3, TMid4, TMid5, TMid6, TMid7, TOut>(
            TaskFunction<TIn, TMid1> task1,
            TaskFunction<TMid1, TMid2> task2,
            TaskFunction<TMid2, TMid3> task3,
            TaskFunction<TMid3, TMid4> task4,
            TaskFunction<TMid4, TMid5> task5,
            TaskFunction<TMid5, TMid6> task6,
            TaskFunction<TMid6, TMid7> task7,
            TaskFunction<TMid7, TOut> task8)
        {
            return new TaskChain<TIn, TMid1>(task1).Add(task2).Add(task3).Add(task4).Add(task5).Add(task6).Add(task7).Add(task8);
        }
    }
}
