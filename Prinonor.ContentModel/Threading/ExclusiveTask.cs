/*
 * Adapts a runner without a result to the generic exclusive task by wrapping it to return true,
 * and hides Completion and Run with Task-typed versions. Through a reference typed as
 * ExclusiveTask<bool>, the hidden members still return Task<bool>.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.ContentModel.Threading
{
    public class ExclusiveTask : ExclusiveTask<bool>
    {
        public new Task Completion => base.Completion;

        public ExclusiveTask(System.Func<CancellationToken, Task> runner,
            ExclusiveTaskBehaviour behaviour = ExclusiveTaskBehaviour.IgnoreWhileRunning)
            : base(WrapRunner(runner), behaviour)
        {
        }

        private static System.Func<CancellationToken, Task<bool>> WrapRunner(System.Func<CancellationToken, Task> runner)
        {
            return async ct =>
            {
                await runner(ct);
                return true;
            };
        }
        
        public new Task Run()
        {
            return base.Run();
        }
        
        public new Task Run(CancellationToken cancellationToken)
        {
            return base.Run(cancellationToken);
        }
    }
}
