/*
 * Event data for a change of loading state, giving the state before and after it.
 */
using System;

namespace Prinonor.ContentModel.Loading
{
    public class LoadStateEventArgs : EventArgs
    {
        public LoadingStates OldState { get; }
        public LoadingStates NewState { get; }

        public LoadStateEventArgs(LoadingStates oldState, LoadingStates newState)
        {
            OldState = oldState;
            NewState = newState;
        }
    }
}
