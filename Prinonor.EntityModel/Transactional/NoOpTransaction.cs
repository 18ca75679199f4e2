/*
 * Every member does nothing; Behaviour is stored but never read, so disposing neither commits nor
 * rolls back.
 */
namespace Prinonor.EntityModel.Transactional
{
    public class NoOpTransaction : ITransaction
    {
        public void Dispose()
        {
        }

        public void Commit()
        {
        }

        public void Rollback()
        {
        }

        public TransactionDisposeBehaviour Behaviour { get; set; }
    }
}
