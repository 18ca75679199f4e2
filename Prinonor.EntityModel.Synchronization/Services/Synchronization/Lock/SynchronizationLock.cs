/*
 * Gates synchronization on three flags. Syncing is allowed only with internet and either the view
 * permitting it or the app being in the background. While it is not allowed, the class holds one
 * block taken from a reentrant critical-section locker and releases it once syncing becomes
 * allowed again. Enter tries that locker and returns success and its token.
 */
using System;
using System.Threading;
using Prinonor.ContentModel.Locking;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.Lock
{
    public class SynchronizationLock : ISynchronizationLock
    {
        /// <summary>
        /// Doubles as the monitor object for the setters.
        /// </summary>
        private readonly ICriticalSectionLocker _lock = new ReentrantCriticalSectionLocker();
        /// <summary>
        /// Holds the block only while syncing is disallowed; null otherwise.
        /// </summary>
        private IDisposable _activeSynchronizationLock;
        private bool _viewAllowsSync;
        private bool _appIsInBackground;
        private bool _internetAvailable;

        public (bool, CancellationToken) Enter()
        {
            var success = _lock.TryEnter(out var ct);
            return (success, ct);
        }

        public void SetViewAllowsSync(bool allowed)
        {
            // Each flag change and the update that follows run under one monitor, so two setters
            // cannot interleave between reading the flags and taking or releasing the block.
            lock (_lock)
            {
                _viewAllowsSync = allowed;
                UpdateSyncLock();
            }
        }

        public void SetAppIsInBackground(bool isInBackground)
        {
            lock (_lock)
            {
                _appIsInBackground = isInBackground;
                UpdateSyncLock();
            }
        }

        public void SetInternetAvailable(bool internetAvailable)
        {
            lock (_lock)
            {
                _internetAvailable = internetAvailable;
                UpdateSyncLock();
            }
        }

        private void UpdateSyncLock()
        {
            if (SyncAllowed())
            {
                // Disposing the held block lifts it.
                _activeSynchronizationLock?.Dispose();
                _activeSynchronizationLock = null;
            }
            else
            {
                // At most one block is held, so repeated updates while syncing stays disallowed do
                // not stack blocks.
                if (_activeSynchronizationLock == null)
                {
                    _activeSynchronizationLock = _lock.Block();
                }
            }
        }

        private bool SyncAllowed()
        {
            // For example, internet on with the app in the background allows syncing even if the
            // view forbids it. Internet off blocks regardless of the other two flags.
            return _internetAvailable && (_viewAllowsSync || _appIsInBackground);
        }
    }
}
