/*
 * A shared do-nothing progress sink handed out through Get, so callers that need some progress
 * object allocate nothing; TaskFunction.Run uses it in place of null.
 */
using System;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    internal class NoopProgress : IProgress<ProgressState>
    {
        private static readonly NoopProgress Instance = new NoopProgress();

        public void Report(ProgressState value)
        {
            // Noop - used for optimized allocation free "empty" progress callback
        }
        
        public static IProgress<ProgressState> Get => NoopProgress.Instance;
    }
}
