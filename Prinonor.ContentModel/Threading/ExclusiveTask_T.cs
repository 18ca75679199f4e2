/*
 * Binds a runner to the exclusive-run base class, either without an argument or with one argument
 * passed on each Run call. Both forms forward to RunInner, which decides whether the call starts a
 * run or joins the current one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;

namespace Prinonor.ContentModel.Threading
{
    public class ExclusiveTask<T> : ExclusiveTaskBase<T>
    {
        private readonly Func<CancellationToken, Task<T>> _runner;
        
        public ExclusiveTask(Func<CancellationToken, Task<T>> runner,
            ExclusiveTaskBehaviour behaviour = ExclusiveTaskBehaviour.IgnoreWhileRunning)
            : base(behaviour)
        {
            SimpleContracts.RequiresNotNull(runner, nameof(runner));

            _runner = runner;
        }

        public Task<T> Run()
        {
            return Run(CancellationToken.None);
        }
        
        public Task<T> Run(CancellationToken cancellationToken)
        {
            return RunInner(_runner, cancellationToken);
        }
    }
    
    public class ExclusiveTask<TArgument, TResult> : ExclusiveTaskBase<TResult>
    {
        private readonly Func<TArgument, CancellationToken, Task<TResult>> _runner;
        
        public ExclusiveTask(Func<TArgument, CancellationToken, Task<TResult>> runner,
            ExclusiveTaskBehaviour behaviour = ExclusiveTaskBehaviour.IgnoreWhileRunning)
            : base(behaviour)
        {
            SimpleContracts.RequiresNotNull(runner, nameof(runner));

            _runner = runner;
        }

        public Task<TResult> Run(TArgument argument)
        {
            return Run(argument, CancellationToken.None);
        }
        
        public Task<TResult> Run(TArgument argument, CancellationToken cancellationToken)
        {
            // The argument is captured in a closure, so under IgnoreWhileRunning a call made
            // during a run gets the running call's result, and its own argument is never used.
            // Example: Run(1) and then Run(2) before the first finishes both get the result
            // computed for 1.
            return RunInner(ct => _runner(argument, ct), cancellationToken);
        }
    }
}
