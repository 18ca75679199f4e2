namespace Prinonor.EntityModel.Transactional
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides an implementation of <see cref="ITransactionable"/> that doesn't
    /// actually perform any transactional operations.  This is useful for test
    /// doubles and other components that don't have a transactional store.
    /// </summary>
    public class NoOpTransactionable : ITransactionable
    {
        /// <summary>
        /// Returns a new <see cref="NoOpTransaction"/>.
        /// </summary>
        public ITransaction BeginTransaction() => new NoOpTransaction();

        /// <inheritdoc cref="ITransactionable.BeginTransactionAsync(CancellationToken)"/>
        public Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            // A cancelled token throws OperationCanceledException synchronously, before any
            // transaction is created, instead of returning a faulted task.
            cancellationToken.ThrowIfCancellationRequested();
            // Each call returns a new NoOpTransaction.
            return Task.FromResult((ITransaction)new NoOpTransaction());
        }
    }
}
