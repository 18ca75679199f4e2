/*
 * Coordinates blockers and enterers through one counter and one cancellation source, guarded by a
 * private lock. Block raises the count, cancels the tokens already handed out and starts a fresh
 * source; disposing its handle lowers the count again. TryEnter succeeds only at count zero and
 * hands out the current token.
 */
using System;
using System.Threading;

namespace Prinonor.ContentModel.Locking
{
    /// <summary>
    /// A critical section that any number of blockers may hold at once: while one holds it, nobody may enter,
    /// and each new block cancels the token of those who entered before.
    /// </summary>
    public class ReentrantCriticalSectionLocker : ICriticalSectionLocker
    {
        private readonly object _sync = new object();
        private int _blocks;
        private CancellationTokenSource _entered = new CancellationTokenSource();

        public IDisposable Block()
        {
            lock (_sync)
            {
                _blocks++;
                // Cancelling before replacing the source signals everyone who entered so far,
                // while later enterers get the new, uncancelled token.
                _entered.Cancel();
                _entered = new CancellationTokenSource();
            }
            return new Blocker(this);
        }

        public bool IsBlocked()
        {
            lock (_sync)
            {
                return _blocks > 0;
            }
        }

        public bool TryEnter(out CancellationToken cancellationToken)
        {
            lock (_sync)
            {
                // While blocked, the caller gets an already cancelled token along with false.
                cancellationToken = _blocks > 0 ? new CancellationToken(true) : _entered.Token;
                return _blocks == 0;
            }
        }

        public void Clear()
        {
            lock (_sync)
            {
                // Nothing is cancelled here; blockers disposed afterwards find zero and leave it
                // there, since Release never goes below zero.
                _blocks = 0;
            }
        }

        private void Release()
        {
            lock (_sync)
            {
                if (_blocks > 0) _blocks--;
            }
        }

        private class Blocker : IDisposable
        {
            private ReentrantCriticalSectionLocker _locker;

            public Blocker(ReentrantCriticalSectionLocker locker)
            {
                _locker = locker;
            }

            public void Dispose()
            {
                // Swapping the reference to null lets each handle release only once, even when
                // Dispose is called twice or concurrently.
                Interlocked.Exchange(ref _locker, null)?.Release();
            }
        }
    }
}
