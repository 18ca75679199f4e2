/*
 * Declares starting a transaction asynchronously; the token defaults to CancellationToken.None, so
 * callers may omit it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Transactional
{
    public interface ITransactionable
    {
        Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken = default);
    }
}
