using System;
using System.Collections.Generic;

using System.Threading;
using System.Threading.Tasks;

using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    /// <summary>
    /// Interface of an object that presents a pending task execution
    /// </summary>
    /// <typeparam name="TListElement">type of data the task produces</typeparam>
    public interface ITaskListVisitorElements<TListElement>
    {
        /// <summary>
        /// Returns the number of elements
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Returns the elements of the sequence flagged wiht this object
        /// </summary>
        IEnumerable<TListElement> Elements { get; }
    }

    /// <summary>
    /// The interface for a class which wraps up an executable task.
    /// </summary>
    /// <typeparam name="TOut">Typed output from the execution of the task.</typeparam>
    public interface ITaskExecutable<TOut>
    {
        /// <summary>
        /// Runs this executable task.
        /// </summary>
        /// <param name="token">Cancellation token which allows this task to be cancelled.</param>
        /// <param name="progress">Optional IProgress implementation, which allows this task/job to report progress through.</param>
        /// <returns>Awaitable Task, representation of this task.</returns>
        Task<TOut> Run(CancellationToken token, IProgress<ProgressState> progress);
    }

    /// <summary>
    /// The interface for a class which wraps up an executable task.
    /// </summary>
    public interface ITaskExecutable
    {
        /// <summary>
        /// Runs this executable task.
        /// </summary>
        /// <param name="token">Cancellation token which allows this task to be cancelled.</param>
        /// <param name="progress">Optional IProgress implementation, which allows this task/job to report progress through.</param>
        /// <returns>Awaitable Task, representation of this task.</returns>
        Task RunWithoutReturnValue(CancellationToken token, IProgress<ProgressState> progress);
    }
}
