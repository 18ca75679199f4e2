/*
 * Lets task functions with different input and output types be stored and run together as
 * object-to-object steps, while typed callers use Run. Run replaces a null progress with a no-op
 * sink before calling Execute.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public abstract class TaskFunction
    {
        internal abstract Task<object> RunUnsafe(object parameter, CancellationToken ct, System.IProgress<ProgressState> progress);
    }

    public abstract class TaskFunction<TIn, TOut> : TaskFunction
    {
        protected abstract Task<TOut> Execute(TIn parameter, CancellationToken ct, System.IProgress<ProgressState> progress);
        
        public Task<TOut> Run(TIn parameter, CancellationToken ct = default, System.IProgress<ProgressState> progress = null)
        {
            return Execute(parameter, ct, progress ?? NoopProgress.Get);
        }

        internal sealed override async Task<object> RunUnsafe(object parameter, CancellationToken ct, System.IProgress<ProgressState> progress)
        {
            // A parameter of the wrong type throws InvalidCastException here.
            return await Run((TIn) parameter, ct, progress);
        }
    }
}
