namespace Prinonor.EntityModel.Implementations
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Transactional;
    using static Common.SimpleContracts;

    /// <summary>
    /// Defines a simple reference entity manager implementation that operates
    /// on <see cref="ITransactionable">transactions</see>.
    /// </summary>
    public class EntityManager : BaseEntityManager
    {
        /// <summary>
        /// Gets the underlying <see cref="ITransactionable"/> the manager uses to perform
        /// data operations.
        /// </summary>
        public ITransactionable Transactionable { get; }

        /// <summary>
        /// ctor
        /// </summary>
        public EntityManager(ITransactionable transactionable)
        {
            // BeginTransactionAsync forwards to Transactionable with no check of its own, so the
            // null check must happen here.
            RequiresNotNull(transactionable, nameof(transactionable));
            Transactionable = transactionable;
        }

        /// <summary>
        /// ctor
        /// </summary>
        public EntityManager(
            ITransactionable transactionable, IDictionary<System.Type, IEntityRepository> repositories)
            : base(repositories)
        {
            // The base constructor runs first and registers the repositories. A null repositories
            // argument therefore throws before a null transactionable is reported.
            RequiresNotNull(transactionable, nameof(transactionable));
            Transactionable = transactionable;
        }

        /// <inheritdoc cref="BaseEntityManager.BeginTransactionAsync(CancellationToken)"/>
        public override Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken = default)
            => Transactionable.BeginTransactionAsync(cancellationToken);
    }
}
