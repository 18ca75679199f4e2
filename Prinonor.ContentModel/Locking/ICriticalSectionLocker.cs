using System;
using System.Threading;

namespace Prinonor.ContentModel.Locking
{
    /// <summary>
    /// Simple protection for a single critical section; required because awaits may occur.
    /// N.B. Ignores attempts to recursively enter, i.e. does not lock.
    /// </summary>
    public interface ICriticalSectionLocker
    {
        /// <summary>
        /// Blocks access to the critical section;
        /// subsequent attempts to enter the section will be denied until the returned Disposable, is disposed.
        /// </summary>
        /// <returns>A disposable which ends the blocking of the critical section.</returns>
        IDisposable Block();

        /// <summary>
        /// Determines whether the critical section is currently blocked or not.
        /// </summary>
        /// <returns>True if the section is blocked, false if not.</returns>
        bool IsBlocked();

        /// <summary>
        /// Attempts to enter the critical section, if it is not blocked.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token for the attempted critical section, active as long as currently blocked or not.</param>
        /// <returns>True if critical section could be entered, false otherwise</returns>
        bool TryEnter(out CancellationToken cancellationToken);

        /// <summary>
        /// Clears the currently activated cancellation token source for the critical section without actually cancelling or blocking it.
        /// This should be performed when, for whatever reason, the critical section, externally, has completed its job, but was blocked and now has a cancellation token source assigned.
        /// </summary>
        void Clear();
    }
}
