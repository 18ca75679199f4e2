/*
 * Forwards each report straight to the action on the reporting thread, unlike Progress<T>, which
 * posts to a captured context.
 */
using System;

namespace Prinonor.ContentModel.Threading
{
    public class ImmediateProgress<T> : IProgress<T>
    {
        private readonly Action<T> _action;
        
        public ImmediateProgress(Action<T> action)
        {
            _action = action;
        }

        public void Report(T value)
        {
            _action(value);
        }
    }
}
