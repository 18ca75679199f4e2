/*
 * Wraps an exception for an event such as DeferredTask's ExceptionOccured; a null exception is
 * rejected at construction.
 */
using System;
using Prinonor.Common;

namespace Prinonor.ContentModel.Threading
{
    public class ExceptionEventArgs : EventArgs
    {
        public Exception OccuredException { get; }
        
        public ExceptionEventArgs(Exception occuredException)
        {
            SimpleContracts.RequiresNotNull(occuredException, nameof(occuredException));
            
            OccuredException = occuredException;
        }
    }
}
