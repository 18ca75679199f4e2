/*
 * Pairs a task function with a factory for its input, so the input is produced only when a run
 * method is called, and anew on every call. Both run methods start the same function; the second
 * one exposes the result only as a plain Task.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public class TaskExecutable<TIn, TOut> : ITaskExecutable, ITaskExecutable<TOut>
    {
        private readonly TaskFunction<TIn, TOut> _function;
        private readonly System.Func<TIn> _parameter;

        public TaskExecutable(TaskFunction<TIn, TOut> function, System.Func<TIn> parameter)
        {
            _function = function.NotNull();
            _parameter = parameter.NotNull();
        }
        
        public Task<TOut> Run(CancellationToken token, System.IProgress<ProgressState> progress)
        {
            return _function.Run(_parameter(), token, progress);
        }

        public Task RunWithoutReturnValue(CancellationToken token, System.IProgress<ProgressState> progress)
        {
            return _function.Run(_parameter(), token, progress);
        }
    }
}
