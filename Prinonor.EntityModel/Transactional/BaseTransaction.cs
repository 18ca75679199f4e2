/*
 * Ensures a transaction finishes only once. The first of Commit, Rollback or Dispose to set the
 * completed flag under the lock is the only call that runs DoCommit or DoRollback, which
 * subclasses supply.
 */
namespace Prinonor.EntityModel.Transactional
{
    public abstract class BaseTransaction : ITransaction
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Defaults to Rollback, so a transaction disposed without Commit or Rollback is rolled
        /// back.
        /// </summary>
        private TransactionDisposeBehaviour _behaviour = TransactionDisposeBehaviour.Rollback;
        private bool _completed;

        protected BaseTransaction()
        {
        }

        public void Commit()
        {
            lock (_lock)
            {
                EnsureNotCompleted();
                // The flag is set before DoCommit runs outside the lock. If DoCommit throws, the
                // transaction still counts as done: a later Dispose does nothing, and a second
                // Commit throws TransactionCompletedException.
                _completed = true;
            }

            DoCommit();
        }

        public void Rollback()
        {
            lock (_lock)
            {
                EnsureNotCompleted();
                _completed = true;
            }

            DoRollback();
        }

        public void Dispose()
        {
            TransactionDisposeBehaviour behaviour;

            lock (_lock)
            {
                behaviour = Behaviour;
                if (_completed)
                {
                    return;
                }

                _completed = true;
            }

            if (behaviour == TransactionDisposeBehaviour.Commit)
            {
                DoCommit();
            }
            else
            {
                DoRollback();
            }
        }

        public TransactionDisposeBehaviour Behaviour
        {
            get => _behaviour;
            set
            {
                lock (_lock)
                {
                    _behaviour = value;
                }
            }
        }

        private void EnsureNotCompleted()
        {
            if (_completed)
            {
                throw new TransactionCompletedException(
                    "This " + GetType().Name + " has already been completed"
                );
            }
        }

        protected abstract void DoCommit();
        protected abstract void DoRollback();
    }
}
